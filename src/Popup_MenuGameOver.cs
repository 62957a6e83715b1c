/*
 * Failed-level popup. Static fields count how many times in a row this popup has opened for the
 * same level, and that count survives across instances. Start updates the count and picks a
 * description for a boss, Top, Rounded or Cards level. Retry sends a player with no lives to the
 * life shop, recommends a booster on the third, sixth and ninth failure, and otherwise reopens the
 * play popup.
 */
using UnityEngine;
using TMPro;

public class Popup_MenuGameOver : Popup {

    public TextMeshProUGUI description;

    public static int retryLevelCounter = 1;
    public static int retryLevel = -1;

    void Start() {

        // Failing level 7 three times gives counts 1, 2, 3; a different level starts again at 1.
        if (retryLevel != LevelData.level) {

            retryLevel = LevelData.level;
            retryLevelCounter = 1;

        } else {
            retryLevelCounter++;
        }

        if (Boss.Instance.type != BossType.None) {
            description.text = LocalizationManager.GetValueForKey("Game.LevelBoss");
        } else
            if (LevelData.mode == ModeGame.Top) {
            description.text = LocalizationManager.GetValueForKey("Game.LevelTop");
        } else
            if (LevelData.mode == ModeGame.Rounded) {
            description.text = LocalizationManager.GetValueForKey("Game.LevelRound");
        } else
            if (LevelData.mode == ModeGame.Cards) {
            description.text = LocalizationManager.GetValueForKey("Game.LevelCards");
        }
    }

    public void Retry() {

        SoundBase.PlayOneShot(SoundBase.Instance.ok3);

        if (InitScript.user.lives.count > 0) {

            // The recommendation appears only once the magic booster is unlocked, meaning its
            // count is not −1.
            if (InitScript.user.magicBooster.count >= 0) {

                if (retryLevelCounter == 3 || retryLevelCounter == 6 || retryLevelCounter == 9) {
                    Popups_Base.Instance.RecommendBooster.Show(false);
                    return;
                }
            }

            GamePlay.Instance.GameStatus = GameStatus.Playing;

            Hide();

            GamePlay.Instance.GameStatus = GameStatus.Starting;

            Popups_Base.Instance.MenuPlay.Show(false);

        } else {
            // With no lives, the retry opens the life shop and the counter is untouched.
            Popups_Base.Instance.MenuBuyLifes.Show(false);
        }
    }

    public void RetryWithBoost() {

    }

    public override void CloseMenu() {

        SoundBase.PlayOneShot(SoundBase.Instance.cancel);
        
        Preloading.Instance.LoadScene("map");
    }

}
