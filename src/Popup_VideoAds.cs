/*
 * Declares a popup type that adds nothing to the Popup base class.
 */
using UnityEngine;

public class Popup_VideoAds : Popup {
    
}
