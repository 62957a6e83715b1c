/*
 * Lists prices for six gem packs and starts their purchase through the purchaser. Start fills the
 * prices at once and registers a callback that fills them again once the purchaser finishes
 * initializing. Buy remembers the pack index so that PurchaseSuccess can show that pack's icon.
 * PurchaseSuccess then tracks whether the shop was opened from the map or from another popup.
 */
using UnityEngine;
using TMPro;
using Stores;

public class Popup_GemsShop : Popup {

    public TextMeshProUGUI[] prices_txt;
    public Sprite[] icons;
    public Purchaser purchaser;
    public int currentPack;

    void Start() {

        purchaser.initialized = () => {
            // The six packs are fixed here, so prices_txt needs at least six entries and icons one
            // per pack index.
            for (int i = 0; i < 6; i++) {
                prices_txt[i].text = purchaser.GetCoinsPackPrice(i);
            }
        };

        for (int i = 0; i < 6; i++) {
            prices_txt[i].text = purchaser.GetCoinsPackPrice(i);
        }
    }

    public void Buy(int pack) {

        SoundBase.PlayOneShot(SoundBase.Instance.ok3);

        currentPack = pack;
        purchaser.BuyConsumableCoinsPack(pack);
    }

    public void PurchaseSuccess() {

        (Popups_Base.Instance.MenuPurchaseSuccess as Popup_MenuPurchaseSuccess).SetPurchasedItem(icons[currentPack], (PurchasedItemType)(currentPack + 3), 0);
        Popups_Base.Instance.MenuPurchaseSuccess.Show(previousPopup != null);

        if (previousPopup == null) {
            EventsTracker.Instance.TrackShopCoins("Buy from Map");

        } else {
            string dialogType = string.Empty;

            Popup p = previousPopup.GetComponent<Popup>();

            // Unlisted opener types leave the label empty but are still tracked with the level.
            if (p is Popup_BoostShop) {
                dialogType = "Buy from Booster Shop Dialog";
            } else if (p is Popup_ElixirShop) {
                dialogType = "Buy from Elixir Shop Dialog";
            } else if (p is Popup_MenuBuyLifes) {
                dialogType = "Buy from Buy Lives Shop Dialog";
            } else if (p is Popup_MenuPreGameOver) {
                dialogType = "Buy from Need More Bubbles Dialog";
            } else if (p is Popup_RecommendBooster) {
                dialogType = "Buy from Recommended Booster Dialog";
            } else if (p is Popup_UnlockMoreLevels) {
                dialogType = "Buy from Unlock More Levels Dialog";
            }

            EventsTracker.Instance.TrackShopCoins(LevelData.level, dialogType);
        }
    }

    public void PurchaseFailed() {
        Popups_Base.Instance.MenuPurchaseFailed.Show(false);
    }
}
