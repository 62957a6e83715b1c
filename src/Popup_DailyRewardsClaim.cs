/*
 * Plays the reveal for one claimed reward on a fixed timeline. Show sets the day and count labels,
 * opens the popup with the item image hidden and transparent, clears the skeleton animation and
 * hides the claim button. One second later StartAnimation restarts the animation and activates the
 * image. One second after that, ShowClaimButton reveals the button.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Spine.Unity;

public class Popup_DailyRewardsClaim : Popup {

    public SkeletonAnimation skeletonAnim;
    public GameObject claimImage;
    public GameObject countObject;
    public GameObject claimButton;
    public TextMeshProUGUI dayLabel;
    public TextMeshProUGUI countLabel;

    public void OnEnable() {
        Reset();
        claimButton.SetActive(false);
    }

    public void Show(Sprite item, int count, int day) {

        dayLabel.text = LocalizationManager.GetValueForKey("GUI.Day") + " " + day;

        claimImage.SetActive(false);
        claimImage.GetComponent<Image>().sprite = item;

        CanvasGroup cg = claimImage.GetComponent<CanvasGroup>();
        cg.alpha = 0;
        // The image's alpha is faded from 0 to 1 over one second, starting after a one-second
        // delay. That delay matches the moment StartAnimation activates the image.
        cg.DOFade(1f, 1f).SetDelay(1f);

        countLabel.text = count.ToString();
        bool display = (count > 0);
        // A count of 0 or less hides the amount entirely.
        countObject.SetActive(display);
        Show(true);
        
        Reset();
        claimButton.SetActive(false);

        Invoker.InvokeDelayed(StartAnimation, 1f);
    }

    public void StartAnimation() {

        // Clearing the name first makes the next assignment count as a change, so the animation
        // starts again even when its name is unchanged.
        skeletonAnim.AnimationName = string.Empty;
        skeletonAnim.AnimationName = Strings.animation;

        claimImage.SetActive(true);

        Invoker.InvokeDelayed(ShowClaimButton, 1f);
    }

    public void ShowClaimButton() {
        claimButton.SetActive(true);
    }

    private void Reset() {

        if (skeletonAnim.AnimationState != null) {
            skeletonAnim.AnimationState.SetEmptyAnimations(0f);
        }
    }
}
