/*
 * Offers a one-time gem reward for rating the app. The reward amount comes from the static coins
 * field and is formatted into both texts on Start. Rating opens the store page, marks the user as
 * rated and rated-once, adds the coins as gems and shows the rewards popup. Declining flips the
 * ratedOnce flag back and forth.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class Popup_RateOnce : Popup
{
    /// <summary>
    /// Used both to fill the text and to grant the gems, so changing it changes the promised reward
    /// and the paid reward together.
    /// </summary>
    public static int coins = 10;

    public TextMeshProUGUI title_txt;
    public TextMeshProUGUI description_txt;

    private void Start()
    {
        // The localized strings are expected to hold a {0} placeholder for the coin amount.
        title_txt.text = string.Format(LocalizationManager.GetValueForKey("GUI.RateOnceTitle"), coins);
        description_txt.text = string.Format(LocalizationManager.GetValueForKey("GUI.RateOnceDescription"), coins);
        LocalizationManager.ChangeFontIfNeeded(ref title_txt);
        LocalizationManager.ChangeFontIfNeeded(ref description_txt);
    }

    public void Rate()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        Hide();
        OpenAppURL();
    }

    public void DontRate()
    {
        // Each decline flips the saved value: the first decline sets 1 and the next sets it back
        // to 0.
        if (InitScript.user.ratedOnce == 0)
        {
            InitScript.user.SetRatedOnce(1, true);
        }
        else
        {
            InitScript.user.SetRatedOnce(0, true);
        }
        SoundBase.PlayOneShot(SoundBase.Instance.cancel);
        Hide();
    }

    private void OpenAppURL()
    {
        Application.OpenURL("market://details?id=com.example.app");
        EventsTracker.Instance.TrackRate();
        InitScript.user.SetRated(1, true);
        InitScript.user.SetRatedOnce(1, true);
        InitScript.UpdateState();
        // The gems are added before the reward popup opens, so that popup shows a balance that
        // already includes them.
        InitScript.user.AddGems(coins);
        (Popups_Base.Instance.ClaimReward as Popup_RewardsClaim).ShowGolds(coins);
    }
}
