/*
 * Opens the app's store page from a rate prompt, records the rating and marks the user as having
 * rated. It also exposes a static call to a natively linked review prompt.
 */
using UnityEngine;
using DG.Tweening;
using System.Runtime.InteropServices;

public class Popup_Rate : Popup
{
    [DllImport("__Internal")]
    private static extern bool DisplayReviewController();

    public void Rate()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        OpenAppURL();
        Hide();
    }

    private void OpenAppURL()
    {
        Application.OpenURL("market://details?id=com.example.app");
        EventsTracker.Instance.TrackRate();
        // The rated flag is set as soon as the page is opened; the code does not check whether a
        // rating was actually left.
        InitScript.user.SetRated(1, true);
        InitScript.UpdateState();
    }

    public static void iOSAutomaticRate()
    {
        // The native call returns a bool, which is ignored here.
        DisplayReviewController();
    }

}
