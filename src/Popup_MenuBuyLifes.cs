/*
 * Sells a full life refill for 14 gems. While enabled, it listens for the life refill timer and
 * hides itself once lives reach LifesMax. Refill needs at least 14 gems and fewer than LifesMax
 * lives. Otherwise it opens the gems shop, and that happens even when lives are already full. A
 * successful refill shows the purchase-success popup and tracks whether the shop was opened from
 * the map or from a level popup.
 */
using UnityEngine;
using DG.Tweening;

public class Popup_MenuBuyLifes : Popup {

    public Sprite heart;

    public GameObject watchAd;
    public RectTransform center;

    private void UpdateState() {
        if (InitScript.user.lives.count == InitScript.LifesMax) {
            Hide();
        }
    }

    public new void OnEnable() {
        InitScript.timerRefillLife.OnComplete += UpdateState;
    }

    public new void OnDisable() {
        InitScript.timerRefillLife.OnComplete -= UpdateState;
    }

    public void Refill() {

        SoundBase.PlayOneShot(SoundBase.Instance.ok3);

        // Both conditions must hold: 20 gems with full lives fails the test and goes to the gems
        // shop like 10 gems would.
        if (InitScript.user.gems.count >= 14 && InitScript.user.lives.count < InitScript.LifesMax) {

            InitScript.user.SpendGems(14);
            InitScript.user.RestoreLifes();

            (Popups_Base.Instance.MenuPurchaseSuccess as Popup_MenuPurchaseSuccess).SetPurchasedItem(heart, PurchasedItemType.Lifes, 0);
            Popups_Base.Instance.MenuPurchaseSuccess.Show(true);

            if (previousPopup == null) {
                EventsTracker.Instance.TrackShopRefillLives("Buy from Map");

            } else {
                string dialogType = string.Empty;

                Popup p = previousPopup.GetComponent<Popup>();
                
                // These are separate tests, so a later match overwrites an earlier one. An opener
                // matching none is tracked with an empty label.
                if (p is Popup_MenuGameOver) {
                    dialogType = "Buy from Retry Button - Failed Dialog";
                }

                if (p is Popup_MenuLeave) {
                    dialogType = "Buy from Retry Button - Pause Dialog";
                }

                if (p is Popup_MenuPlay) {
                    dialogType = "Buy from Level Dialog";
                }

                EventsTracker.Instance.TrackShopRefillLives(LevelData.level, dialogType);
            }

        } else {
            BuyGems();
        }
    }

    public void FBAskFriends() {
    }

    public void BuyGems() {
        Popups_Base.Instance.MenuGemsShop.Show(false);
    }
}
