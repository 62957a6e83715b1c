/*
 * Runs when the player runs out of bubbles. Each time the popup is enabled it records a failed
 * level and plays the failure sound, and two seconds later it hides itself and opens the game-over
 * menu.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using SmartLocalization;
using TMPro;

public class Popup_MenuOutOfBalls : Popup
{
    public TextMeshProUGUI title_txt;
    void Start()
    {
        title_txt.text = LanguageManager.Instance.GetTextValue("GUI.OutOfBubbles");
    }

    public void OnEnable()
    {
        // OnEnable runs on every show, so each appearance logs one failure event.
        EventsTracker.Instance.TrackLevelFailed(LevelData.level, LevelData.levelType);
        SoundBase.PlayOneShot(SoundBase.Instance.levelFailed);
        Invoke("HideDelayed", 2.0f);
    }

    void HideDelayed()
    {
        Hide();
        Popups_Base.Instance.MenuGameOver.Show();
    }

    /// <summary>
    /// Left empty so the standard close action cannot dismiss the popup; it only leaves through the
    /// timed HideDelayed.
    /// </summary>
    public override void CloseMenu()
    {
    }
}
