/*
 * Tutorial tip popup that fills its texts from localization. When closed, it either starts the
 * level or resumes a paused one, depending on shouldStartGame.
 */
using UnityEngine;
using TMPro;

public class Popup_Tutorial : Popup
{
    public int Number;
    public TextMeshProUGUI title_txt;
    public TextMeshProUGUI description_txt;
    public TextMeshProUGUI play_txt;
    /// <summary>
    /// When true, closing the tip calls StartGame. When false, the tip is shown mid-level: it
    /// pauses play on open and resumes it on close.
    /// </summary>
    public bool shouldStartGame = true;

    void Start()
    {
        title_txt.text = LocalizationManager.GetValueForKey("Tutorial.Tip");
        // The description key is built from Number, so Number 3 reads "Tutorial.3".
        description_txt.text = LocalizationManager.GetValueForKey("Tutorial." + Number);
        play_txt.text = LocalizationManager.GetValueForKey("GUI.Play");

        LocalizationManager.ChangeFontIfNeeded(ref title_txt);
        LocalizationManager.ChangeFontIfNeeded(ref description_txt);
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the Escape key stands for the back button; while a popup has focus it
            // closes the tip the same way the Play button does.
            if (Input.GetKeyDown(KeyCode.Escape) && Popup.isFocused)
            {
                Play();
                return;
            }
        }
    }

    public void OnEnable()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.whoosh);
        if (shouldStartGame == false)
        {
            GamePlay.Instance.GameStatus = GameStatus.Pause;
            // A time scale of 0 stops gameplay behind the tip; Play sets it back to 1.
            Time.timeScale = 0;
        }
        Popups_Base.Instance.ShowShadow();
    }

    public void Play()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        Hide();
        if (shouldStartGame)
            GamePlay.Instance.StartGame();
        else
        {
            GamePlay.Instance.GameStatus = GameStatus.Playing;
            Time.timeScale = 1;
        }
        // The object is destroyed two seconds later, so this instance cannot be shown again.
        Destroy(gameObject, 2);
    }
}
