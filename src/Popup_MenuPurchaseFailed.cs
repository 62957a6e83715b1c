/*
 * Tells the player a purchase failed and navigates back through the previousPopup chain. Continue
 * returns one step, to the popup that opened this one, while close skips back two steps.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Popup_MenuPurchaseFailed : Popup
{
    public void Continue()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        Hide();
        if (previousPopup != null)
        {
            previousPopup.Show();
            previousPopup = null;
        }
    }

    public override void CloseMenu()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.cancel);
        Hide();
        if (previousPopup != null)
        {
            // Close returns to the popup before the one that opened this, for example to the menu
            // that opened the gems shop. It clears both links, so they are not reused later.
            Popup pop = previousPopup;
            if(pop.previousPopup != null)
            {
                pop.previousPopup.Show();
                pop.previousPopup = null;
            }
            previousPopup = null;
        }
    }
}
