/*
 * A Popup subtype with no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class Popup_DailyRewardsLocked : Popup {

}
