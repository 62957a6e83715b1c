/*
 * Sells one elixir for 11 gems. SetBoost records which elixir is offered, activates the popup and
 * fills the title, description and icon for it. Play then either charges 11 gems, adds one of that
 * booster, shows the purchase-success popup with the same icon and tracks the sale, or opens the
 * gems shop when the balance is short.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Popup_ElixirShop : Popup {

    public Sprite elixir1;
    public Sprite elixir2;
    public Sprite elixir3;

    public Image icon;
    public TextMeshProUGUI title;
    public TextMeshProUGUI description;

    public BoosterType boostType;

    public void SetBoost(BoosterType _boostType) {

        boostType = _boostType;

        gameObject.SetActive(true);

        // Only the three elixir types have texts, so any other booster type keeps whatever title,
        // description and icon were shown before.
        switch(boostType) {

            case BoosterType.Elixir1: 
                title.text = LocalizationManager.GetValueForKey("GUI.Elixir1");
                description.text = LocalizationManager.GetValueForKey("GUI.Elixir1Description");
                icon.sprite = elixir1; 
                break;

            case BoosterType.Elixir2: 
                title.text = LocalizationManager.GetValueForKey("GUI.Elixir2");
                description.text = LocalizationManager.GetValueForKey("GUI.Elixir2Description");
                icon.sprite = elixir2; 
                break;

            case BoosterType.Elixir3: 
                title.text = LocalizationManager.GetValueForKey("GUI.Elixir3");
                description.text = LocalizationManager.GetValueForKey("GUI.Elixir3Description");
                icon.sprite = elixir3;
                break;
        }

        // Only the description gets the font check, not the title.
        LocalizationManager.ChangeFontIfNeeded(ref description);
    }

    public void Play() {

        SoundBase.PlayOneShot(SoundBase.Instance.ok3);

        // Exactly 11 gems is enough and leaves a balance of 0; with 10 the gems shop opens
        // instead.
        if (InitScript.user.gems.count >= 11) {

            InitScript.user.SpendGems(11);
            InitScript.user.AddBoosters(boostType, 1);

            (Popups_Base.Instance.MenuPurchaseSuccess as Popup_MenuPurchaseSuccess).SetPurchasedItem(icon.sprite, PurchasedItemType.Potion, 1);
            Popups_Base.Instance.MenuPurchaseSuccess.Show(true);

            EventsTracker.Instance.TrackShopElixir(LevelData.level, boostType);

        } else {
            BuyGems();
        }
    }

    public void BuyGems() {
        Popups_Base.Instance.MenuGemsShop.Show(false);
    }
}
