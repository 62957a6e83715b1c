/*
 * Settings popup that toggles itself open and closed, routes Retry and Quit through the
 * leave-confirmation popup, and opens the privacy and EULA pages in the browser.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Popup_Settings : Popup
{
    public GameObject Popup_Info;

    public void ShowSettings()
    {
        // In the game scene the popup works only while a level is being played or is paused; in
        // any other game state the call does nothing.
        if (SceneManager.GetActiveScene().name == "game" && GamePlay.Instance.GameStatus != GameStatus.Playing && GamePlay.Instance.GameStatus != GameStatus.Pause) return;

        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        // Acts as a toggle: an inactive popup opens only if no other popup holds focus, and an
        // active one closes.
        if (!this.gameObject.activeSelf)
        {
            if (Popup.isFocused == false)
                Show(false);
        }
        else
            Hide();
    }

    public void Info()
    {
        Popup_Info.SetActive(true);
    }

    public void Retry()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        // Hides this popup, then flags the leave popup as a retry before showing it.
        Hide();
        (Popups_Base.Instance.MenuLeave as Popup_MenuLeave).SetIsRetry(true);
        Popups_Base.Instance.MenuLeave.Show(false);
    }

    public void Quit()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        // Inside a level, quitting asks for confirmation through the same leave popup with the
        // retry flag cleared. From any other scene it loads the menu scene directly.
        if (SceneManager.GetActiveScene() == SceneManager.GetSceneByName("game"))
        {
            Hide();
            (Popups_Base.Instance.MenuLeave as Popup_MenuLeave).SetIsRetry(false);
            Popups_Base.Instance.MenuLeave.Show(false);
        }
        else
            Preloading.Instance.LoadScene("menu");
    }

    public void OpenPrivacy()
    {
        Application.OpenURL("http://www.bubblestudio.example/alicePopBubbleShooter_PrivacyPolicy.html");
    }

    public void OpenEULA()
    {
        Application.OpenURL("http://www.bubblestudio.example/alicePopBubbleShooter_EULA.html");
    }

}
