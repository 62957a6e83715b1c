/*
 * Implements the level-exit popup, which works in either a retry mode or a quit mode. SetIsRetry
 * picks the mode and fills the localized title and button texts, and Leave then acts on whichever
 * mode is stored. In retry mode Leave spends no life here: with lives left it records a failed
 * level, sets the game status to Starting and reopens the play menu, and with none it opens the
 * lives shop. Quit records the failure and loads the map scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SmartLocalization;
using DG.Tweening;
using Firebase.Analytics;
using TMPro;
using Stores;

public class Popup_MenuLeave : Popup
{
    public TextMeshProUGUI title_txt;
    public TextMeshProUGUI button_txt;
    /// <summary>
    /// Set only through SetIsRetry and cleared by CloseMenu; Leave reads it to choose between
    /// retrying and quitting.
    /// </summary>
    bool isRetry;

    public void SetIsRetry(bool retry)
    {
        isRetry = retry;
        if(isRetry)
        {
            title_txt.text = LocalizationManager.GetValueForKey("GUI.RetryTitle");
            button_txt.text = LocalizationManager.GetValueForKey("GUI.Retry");
        }
        else
        {
            title_txt.text = LocalizationManager.GetValueForKey("GUI.QuitTitle");
            button_txt.text = LocalizationManager.GetValueForKey("GUI.Quit");
        }

        // The font is swapped after the text is set, so it can match whichever language the new
        // text is in.
        LocalizationManager.ChangeFontIfNeeded(ref title_txt);
        LocalizationManager.ChangeFontIfNeeded(ref button_txt);
    }

    public void Leave()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        if (isRetry)
        {
            // The failure is tracked only when the retry actually goes ahead; a player with no
            // lives is sent to the shop and nothing is recorded.
            if(InitScript.user.lives.count > 0)
            {
                EventsTracker.Instance.TrackLevelFailed(LevelData.level, LevelData.levelType);
                GamePlay.Instance.GameStatus = GameStatus.Starting;
                Hide();
                Popups_Base.Instance.MenuPlay.Show(false);
            }
            else
            {
                Popups_Base.Instance.MenuBuyLifes.Show();
            }
        }
        else
        {
            EventsTracker.Instance.TrackLevelFailed(LevelData.level, LevelData.levelType);
            Preloading.Instance.LoadScene("map");
        }
    }

    public override void CloseMenu()
    {
        if(isRetry)
        {
            // Resetting here means a later Leave without a fresh SetIsRetry call takes the quit
            // path.
            isRetry = false;
        }
        base.CloseMenu();
    }
}
