/*
 * Scene-wide owner of every popup reference and of the dim shadow and camera blur drawn behind
 * open popups. Awake publishes the instance, and Start caches the shadow Image and the main
 * camera's Blur, so ShowShadow and HideShadow work only after Start. ShowShadow fades the shadow
 * in and turns blur on. HideShadow fades it out and schedules blur off and shadow off through
 * Invoker. Both also set Popup.isFocused, which other popups check before opening.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class Popups_Base : MonoBehaviour
{
    public static Popups_Base Instance;

    public GameObject Shadow;
    private Image ShadowImage;

    private Blur blur;

    public Popup
        MenuPlay,
        MenuPreTutorial,
        MenuLeave,
        MenuPreGameOver,
        MenuOutOfBalls,
        MenuGameOver,
        MenuYouWon,
        MenuComplete,
        MenuElixirShop,
        MenuBoostShop,
        MenuGemsShop,
        MenuBuyLifes,
        MenuPurchaseFailed,
        MenuPurchaseSuccess,
        MenuUnlockMoreLevels,
        MenuUnlockedBooster,
        RecommendBooster,
        Rate,
        RateOnce,
        SendEmail,
        UpdateApp,
        AreaUnlocked,
        ConnectToFB,
        Error,
        VideoAds,
        ClaimReward,
        DailyRewards,
        DailyRewardsClaim,
        DailyRewardsLocked,
        InviteFriends,
        InviteFriendsBlocked,
        Achievements;


    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        Popup.isFocused = false;
        ShadowImage = Shadow.GetComponent<Image>();
        // Blur is taken from the main camera, so the shadow methods need a Blur component there.
        blur = Camera.main.gameObject.GetComponent<Blur>();
    }

    public IEnumerator TakeSnapshot(int width, int height)
    {
        blur.enabled = true;
        yield return new WaitForEndOfFrame();
    }

    public void ShowShadow()
    {
        Popup.isFocused = true;
        // Cancels pending hide steps, so a popup opened while another is closing is not left
        // without shadow or blur.
        Invoker.Instance.CancelInvokeDelayed(Instance.HideShadow);
        Invoker.Instance.CancelInvokeDelayed(HideBlurDelay);
        // If the shadow is still waiting to be turned off, it is turned off now, so the check
        // below finds it inactive and fades it in again.
        if (Invoker.Instance.IsInvokingDelayed(HideShadowDelay))
        {
            Invoker.Instance.CancelInvokeDelayed(HideShadowDelay);
            HideShadowDelay();
        }
        if (Shadow.activeSelf == false) 
        {
            ShadowImage.DOKill();
            Shadow.SetActive(true);
            // SetUpdate(true) runs the fade on unscaled time, so it plays even while a popup has
            // set Time.timeScale to 0.
            ShadowImage.DOFade(0.65f, 0.17f).SetUpdate(true);
            blur.enabled = true;
        }
    }

    public void HideShadow()
    {
        Popup.isFocused = false;
        ShadowImage.DOKill();
        // Timeline: blur turns off at 0.25 s, the fade runs from 0.3 s to 0.47 s, and the object
        // goes inactive at 0.5 s, after the fade is done.
        ShadowImage.DOFade(0, 0.17f).SetUpdate(true).SetDelay(0.3f);
        Invoker.InvokeDelayed(HideBlurDelay, 0.25f);
        Invoker.InvokeDelayed(HideShadowDelay, 0.5f);
    }

    private void HideBlurDelay()
    {
        blur.enabled = false;
    }

    private void HideShadowDelay()
    {
        Shadow.SetActive(false);
    }
}
