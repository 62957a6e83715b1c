/*
 * Level-complete popup. Start writes the localized level title, and OnFinished restores normal
 * time scale and, once per instance, starts the star reveal and the score count-up side by side.
 * Next and CloseMenu set whether the next level opens on the map, then load the map unless a
 * booster unlock takes over. Retry reopens the play popup and grants any pending unlock without
 * showing it.
 */
using UnityEngine;
using System.Collections;
using TMPro;
public class Popup_MenuComplete : Popup {

    public TextMeshProUGUI level;
    public TextMeshProUGUI score;
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;

    /// <summary>
    /// Guards the coroutines so they start at most once.
    /// </summary>
    bool showed = false;

    void Start() {
        level.text     = LocalizationManager.GetValueForKey("Game.Level") + " " + LevelData.level;
        LocalizationManager.ChangeFontIfNeeded(ref level);
    }

    public void OnEnabled() {

        if(!showed) {
            score.text = "0";
        }
    }

    public override void OnFinished() {
        Time.timeScale = 1f;

        if(!showed) {
            showed = true;
            StartCoroutine( MenuComplete() );
            StartCoroutine( MenuCompleteScoring() );
        }
    }

    IEnumerator MenuComplete() {
        // Stars turn on one at a time, each with a sound and 0.25 s apart; with 0 stars nothing is
        // shown.
        for(int i = 1; i <= GamePlay.Instance.Stars; i++) {
            switch(i) {
                case 1: star1.SetActive(true); break;
                case 2: star2.SetActive(true); break;
                case 3: star3.SetActive(true); break;
            }

            SoundBase.PlayOneShot(SoundBase.Instance.star);
            yield return new WaitForSeconds(0.25f);
        }
    }

    IEnumerator MenuCompleteScoring() {
        // The score counts up in steps of 500, and the tiny wait gives about one step per frame. A
        // score of 1234 shows 0, 500 and 1000, then the final line sets 1234.
        for(int i = 0; i <= GamePlay.Instance.Score; i+=500) {
            score.text = "" + i;
            yield return new WaitForSeconds(0.00001f);
        }
        score.text = "" + GamePlay.Instance.Score;
    }

    public void Next() {

        SoundBase.PlayOneShot(SoundBase.Instance.ok3);

        // Only completing the last unlocked level changes the map action; replaying an older level
        // leaves it as it was.
        if(LevelData.level == LevelsMap.lastUnlockedNumber) {
            LevelsMap.action = LevelsAction.NextLevelOpen;
        }

        // When an unlock popup opens, the map is not loaded here.
        if(ShouldUnlockBooster(true)) {
            return;
        }

        Preloading.Instance.LoadScene("map");
    }

    public void Retry() {

        SoundBase.PlayOneShot(SoundBase.Instance.ok3);

        Hide();

        ShouldUnlockBooster(false);

        Popups_Base.Instance.MenuPlay.Show(false);
    }

    public override void CloseMenu() {

        SoundBase.PlayOneShot(SoundBase.Instance.cancel);

        if (LevelData.level == LevelsMap.lastUnlockedNumber) {
            LevelsMap.action = LevelsAction.NextLevelNotOpen;
        }

        if (ShouldUnlockBooster(true)) {
            return;
        }

        Preloading.Instance.LoadScene("map");
    }

    /// <summary>
    /// The checks run in order and the first match wins. Each pairs a booster at −1 (not unlocked)
    /// with one level: rainbow 5, elixir 1 12, elixir 3 14, fire 18, magic 23, elixir 2 29. The
    /// booster is granted whether or not the popup shows. True tells the caller the popup took
    /// over.
    /// </summary>
    bool ShouldUnlockBooster(bool showPopup) {

        if (InitScript.user.rainbowBooster.count == -1 && LevelData.level == 5) {

            if (showPopup) {
                ShowUnlockedBooster(BoosterType.RainbowBooster);
            }

            InitScript.user.AddBoosters(BoosterType.RainbowBooster, 4);
            return true;
        }

        if (InitScript.user.elixir1.count == -1 && LevelData.level == 12) {

            if (showPopup) {
                ShowUnlockedBooster(BoosterType.Elixir1);
            }

            InitScript.user.AddBoosters(BoosterType.Elixir1, 4);
            return true;
        }

        if (InitScript.user.elixir3.count == -1 && LevelData.level == 14) {

            if (showPopup) {
                ShowUnlockedBooster(BoosterType.Elixir3);
            }

            InitScript.user.AddBoosters(BoosterType.Elixir3, 4);
            return true;
        }

        if (InitScript.user.fireBooster.count == -1 && LevelData.level == 18) {

            if (showPopup) {
                ShowUnlockedBooster(BoosterType.FireBooster);
            }

            InitScript.user.AddBoosters(BoosterType.FireBooster, 4);
            return true;
        }

        if (InitScript.user.magicBooster.count == -1 && LevelData.level == 23) {

            if (showPopup) {
                ShowUnlockedBooster(BoosterType.MagicBooster);
            }

            InitScript.user.AddBoosters(BoosterType.MagicBooster, 4);
            return true;
        }

        if (InitScript.user.elixir2.count == -1 && LevelData.level == 29) {

            if (showPopup) {
                ShowUnlockedBooster(BoosterType.Elixir2);
            }

            InitScript.user.AddBoosters(BoosterType.Elixir2, 4);
            return true;
        }

        return false;
    }

    void ShowUnlockedBooster(BoosterType boostType) {

        // This popup hides before the unlocked-booster popup opens.
        Hide();

        (Popups_Base.Instance.MenuUnlockedBooster as Popup_MenuUnlockedBooster).SetBooster(boostType);
        Popups_Base.Instance.MenuUnlockedBooster.Show(false);
    }
}
