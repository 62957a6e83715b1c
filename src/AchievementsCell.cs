/*
 * Shows one achievement as a row in a list and lets the player claim its coin reward once the
 * achievement is complete. SetAchievement fills the texts, slider and state from the achievement.
 * Claim acts only on a complete, unclaimed achievement: it hands it to the shared Achievements
 * instance, then redraws the progress text from the updated achievement.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AchievementsCell : MonoBehaviour
{
    public GameObject complete;
    public TextMeshProUGUI txt_title;
    public TextMeshProUGUI txt_description;
    public TextMeshProUGUI txt_progress;
    public TextMeshProUGUI txt_coins;
    public Slider progress;
    public Animator animator;
    public Achievement achievement;

    public void SetAchievement(Achievement ach)
    {
        achievement = ach;

        txt_title.text = achievement.localizedTitle;
        txt_description.text = achievement.localizedDescription;
        txt_progress.text = achievement.progressString;
        txt_coins.text = achievement.coinsReward.ToString();

        progress.value = achievement.progress;
        // The completed mark shows only after claiming. A complete achievement that is not yet
        // claimed runs its animator instead.
        complete.SetActive(achievement.isComplete && achievement.isClaimed);
        animator.enabled = achievement.isComplete && !achievement.isClaimed;
    }

    public void Claim()
    {
        if (achievement.isComplete && !achievement.isClaimed)
        {
            SoundBase.PlayOneShot(SoundBase.Instance.ok3);
            Achievements.Instance.ClaimAchievement(achievement);
            complete.SetActive(true);
            animator.enabled = false;
            txt_progress.text = achievement.progressString;
            (Popups_Base.Instance.ClaimReward as Popup_RewardsClaim).ShowGoldsSmall(achievement.coinsReward);
            Achievements.Instance.UpdateMapButton();
        }

    }
}
