/*
 * Sells one magic booster for 11 gems as a suggestion before play. A successful buy opens the
 * purchase-success popup with the play menu as its previous popup, so Continue there returns to
 * the play menu. Too few gems opens the gems shop, and closing goes straight back to the play
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SmartLocalization;

public class Popup_RecommendBooster : Popup
{
    public Sprite booster;

     public void Play()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        if (InitScript.user.gems.count >= 11)
        {
            InitScript.user.SpendGems(11);
            InitScript.user.AddBoosters(BoosterType.MagicBooster, 1);
            Hide();
            (Popups_Base.Instance.MenuPurchaseSuccess as Popup_MenuPurchaseSuccess).SetPurchasedItem(booster, PurchasedItemType.Booster, 1);
            // The link is set before Show, so when the success popup is dismissed it reopens the
            // play menu rather than this popup.
            Popups_Base.Instance.MenuPurchaseSuccess.previousPopup = Popups_Base.Instance.MenuPlay;
            Popups_Base.Instance.MenuPurchaseSuccess.Show();

            EventsTracker.Instance.TrackShopRecommendedBooster(LevelData.level, LevelData.levelType);
        }
        else
        {
            // This popup stays open, so the offer is still there when the player returns from the
            // gem shop.
            BuyGems();
        }
    }

    public void BuyGems()
    {
        Popups_Base.Instance.MenuGemsShop.Show();
    }

    public override void CloseMenu()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.cancel);
        Hide();
        Popups_Base.Instance.MenuPlay.Show();
    }
}
