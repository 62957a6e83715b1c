/*
 * Celebrates a won level. On its first start it records the completion event, updates achievements
 * from the score, stars and level number, sets the title and starts the firework half a second
 * later. Each time the popup is enabled it schedules its own replacement by the level-complete
 * menu 2.5 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using SmartLocalization;
using TMPro;

public class Popup_MenuYouWon : Popup
{
    public TextMeshProUGUI title_txt;
    public GameObject firework;

    private void Start()
    {
        // The scan stops at the first booster that was used; the result only says whether any
        // booster was used, not which one.
        bool hasBoost = false;
        foreach (var boostUsage in GamePlay.Instance.boostersUsage)
        {
            if (boostUsage.Value)
            {
                hasBoost = true;
                break;
            }
        }

        EventsTracker.Instance.TrackLevelCompleted(
            LevelData.level,
            GamePlay.Instance.Score,
            GamePlay.Instance.Stars,
            Catapult.Instance.launchingCounter,
            LevelData.levelType,
            hasBoost
        );

        // Stars and score are passed to each achievement as amounts to add, so progress builds up
        // across wins.
        Achievements.Instance.IncreaseAchievement(AchievementType.Get10Stars, GamePlay.Instance.Stars);
        Achievements.Instance.IncreaseAchievement(AchievementType.Get100Stars, GamePlay.Instance.Stars);
        Achievements.Instance.IncreaseAchievement(AchievementType.Score100_000Points, GamePlay.Instance.Score);
        Achievements.Instance.IncreaseAchievement(AchievementType.Score750_000Points, GamePlay.Instance.Score);
        Achievements.Instance.IncreaseAchievement(AchievementType.Score1_500_000Points, GamePlay.Instance.Score);

        // This achievement counts only from level 40 onward and is given the catapult limit
        // amount.
        if (LevelData.level >= 40)
        {
            Achievements.Instance.IncreaseAchievement(AchievementType.WinLvlWith20Bubbles, GamePlay.Instance.LimitAmountCatapult);
        }

        // Only the milestone levels 10, 50, 100 and 200 set their achievement; every other level
        // skips this switch.
        switch (LevelData.level)
        {
            case 10:
                Achievements.Instance.SetValueAchievement(AchievementType.CompleteLvl10, 1);
                break;
            case 50:
                Achievements.Instance.SetValueAchievement(AchievementType.CompleteLvl50, 1);
                break;
            case 100:
                Achievements.Instance.SetValueAchievement(AchievementType.CompleteLvl100, 1);
                break;
            case 200:
                Achievements.Instance.SetValueAchievement(AchievementType.CompleteLvl200, 1);
                break;
        }

        title_txt.text = LanguageManager.Instance.GetTextValue("GUI.YouWon");
        LocalizationManager.ChangeFontIfNeeded(ref title_txt);

        StartCoroutine(ActivateFirework());
    }

    IEnumerator ActivateFirework()
    {
        // The wait uses unscaled time, so the firework still appears if Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(0.5f);
        firework.SetActive(true);
        SoundBase.PlayOneShot(SoundBase.Instance.fireworksWin);
    }

    public void OnEnable()
    {
        Invoke("HideDelayed", 2.5f);
    }

    void HideDelayed()
    {
        Hide();
        Popups_Base.Instance.MenuComplete.Show();
    }

    /// <summary>
    /// Left empty so the popup cannot be closed by hand; it only leaves through HideDelayed.
    /// </summary>
    public override void CloseMenu()
    {
    }
}
