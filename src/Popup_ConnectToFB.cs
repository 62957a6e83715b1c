/*
 * Asks FBConnect to log in. On success it tracks the login, refreshes the game state, hides itself
 * and opens a follow-up popup; a failed login shows the error popup instead.
 */
using UnityEngine;

public class Popup_ConnectToFB : Popup
{
    public Popup AfterSuccessPopup;

    public void ConnectToFB()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        FBConnect.Instance.Login(ConnectToFBHandle);
    }

    public void ConnectToFBHandle(bool success)
    {
        if (success)
        {
            EventsTracker.Instance.TrackConnectToFB();
            InitScript.UpdateState();
            // The base Hide keeps AfterSuccessPopup, which is cleared below once shown.
            base.Hide();
            // AfterSuccessPopup takes priority over previousPopup. Each is cleared once shown, so
            // the same popup is not reopened by a later success.
            if (AfterSuccessPopup != null)
            {
                AfterSuccessPopup.Show(false);
                AfterSuccessPopup = null;
            }
            else if (previousPopup != null)
            {
                previousPopup.Show(false);
                previousPopup = null;
            }
        }
        else
        {
            (Popups_Base.Instance.Error as Popup_Error).Show(ErrorType.Other);
        }
    }

    /// <summary>
    /// Hiding through this override forgets the follow-up popup before the base hide runs.
    /// </summary>
    public override void Hide()
    {
        AfterSuccessPopup = null;
        base.Hide();
    }

}
