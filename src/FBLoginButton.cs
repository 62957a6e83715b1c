/*
 * Shows a connect button only while the player is not logged in, and rechecks whenever InitScript
 * raises NeedsUpdateState; a tap opens a no-internet error or the connect popup.
 */
using UnityEngine;

public class FBLoginButton : MonoBehaviour {
    private void OnEnable()
    {
        // Checks at once, because changes made while the button was disabled raised no update
        // here.
        UpdateState();
        InitScript.NeedsUpdateState += UpdateState;
    }

    private void OnDisable()
    {
        InitScript.NeedsUpdateState -= UpdateState;

    }

    void OnDestroy()
    {
        InitScript.NeedsUpdateState -= UpdateState;
    }

    public void OpenConnectToFBPopup()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        if (Application.internetReachability == NetworkReachability.NotReachable)
            (Popups_Base.Instance.Error as Popup_Error).Show(ErrorType.NoInternet);
        else
            Popups_Base.Instance.ConnectToFB.Show(false);
    }
    public void UpdateState()
    {
        if (this.gameObject != null)
            this.gameObject.SetActive(!FBConnect.isLoggedIn);
    }
}
