/*
 * Shop popup that sells one booster type in three fixed bundles paid with gems. SetBoost must be
 * called first: it stores the type, activates the popup, fills the localized texts, sets the three
 * prices and swaps every icon to the booster's sprite. Each BuyBoost method checks the gem balance
 * against its price. On success it spends the gems, adds the boosters, opens the purchase-success
 * popup with the first icon and tracks the purchase; otherwise it opens the gem shop.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Popup_BoostShop : Popup
{
    public Sprite rainbowBooster, magicBooster, fireBooster;

    public Image[] icons;
    public TextMeshProUGUI title, description, price1_txt, price2_txt, price3_txt;

    /// <summary>
    /// Set only by SetBoost; the buy methods use it to decide which booster to add and to track.
    /// </summary>
    public BoosterType boostType;
    /// <summary>
    /// Bundle sizes are the same for every booster type; only the prices change per type.
    /// </summary>
    private int count1 = 3, count2 = 9, count3 = 18;
    /// <summary>
    /// Set per booster type in SetBoost and read by the matching BuyBoost method.
    /// </summary>
    private int price1, price2, price3;

    public void SetBoost(BoosterType _boostType)
    {
        boostType = _boostType;
        gameObject.SetActive(true);

        // A type with no case here leaves the texts, prices and icons as they were; only the
        // stored type and the active state change.
        switch (boostType)
        {
            case BoosterType.RainbowBooster:
                title.text = LocalizationManager.GetValueForKey("GUI.BoosterRainbow");
                description.text = LocalizationManager.GetValueForKey("GUI.BoosterRainbowDescription");
                LocalizationManager.ChangeFontIfNeeded(ref title);
                LocalizationManager.ChangeFontIfNeeded(ref description);

                // Example: for the rainbow booster, 26 gems buy 3 boosters, 59 gems buy 9 and 97
                // gems buy 18.
                price1 = 26; price2 = 59; price3 = 97;
                price1_txt.text = "" + price1;
                price2_txt.text = "" + price2;
                price3_txt.text = "" + price3;

                foreach (Image icon in icons)
                {
                    icon.sprite = rainbowBooster;
                }
                break;
            case BoosterType.MagicBooster:
                title.text = LocalizationManager.GetValueForKey("GUI.BoosterMagic");
                description.text = LocalizationManager.GetValueForKey("GUI.BoosterMagicDescription");
                price1 = 31; price2 = 78; price3 = 127;
                price1_txt.text = "" + price1;
                price2_txt.text = "" + price2;
                price3_txt.text = "" + price3;

                foreach (Image icon in icons)
                {
                    icon.sprite = magicBooster;
                }
                break;
            case BoosterType.FireBooster:
                title.text = LocalizationManager.GetValueForKey("GUI.BoosterFire");
                description.text = LocalizationManager.GetValueForKey("GUI.BoosterFireDescription");
                price1 = 38; price2 = 96; price3 = 155;
                price1_txt.text = "" + price1;
                price2_txt.text = "" + price2;
                price3_txt.text = "" + price3;

                foreach (Image icon in icons)
                {
                    icon.sprite = fireBooster;
                }
                break;
        }
        // The title and description get their font check after the switch, whatever the booster
        // type.
        LocalizationManager.ChangeFontIfNeeded(ref title);
        LocalizationManager.ChangeFontIfNeeded(ref description);
    }

    public void BuyBoost1()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        // The balance may equal the price exactly: with 26 gems the first rainbow bundle still
        // sells, leaving 0.
        if (InitScript.user.gems.count >= price1)
        {
            InitScript.user.SpendGems(price1);
            InitScript.user.AddBoosters(boostType, count1);
            (Popups_Base.Instance.MenuPurchaseSuccess as Popup_MenuPurchaseSuccess).SetPurchasedItem(icons[0].sprite, PurchasedItemType.Booster, count1);
            Popups_Base.Instance.MenuPurchaseSuccess.Show(true);
            EventsTracker.Instance.TrackShopBooster(LevelData.level, boostType, count1);
        }
        else
        {
            // Without enough gems nothing is spent, and the gem shop opens instead.
            BuyGems();
        }
    }

    public void BuyBoost2()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        if (InitScript.user.gems.count >= price2)
        {
            InitScript.user.SpendGems(price2);
            InitScript.user.AddBoosters(boostType, count2);
            (Popups_Base.Instance.MenuPurchaseSuccess as Popup_MenuPurchaseSuccess).SetPurchasedItem(icons[0].sprite, PurchasedItemType.Booster, count2);
            Popups_Base.Instance.MenuPurchaseSuccess.Show(true);
            EventsTracker.Instance.TrackShopBooster(LevelData.level, boostType, count2);
        }
        else
        {
            BuyGems();
        }
    }

    public void BuyBoost3()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        if (InitScript.user.gems.count >= price3)
        {
            InitScript.user.SpendGems(price3);
            InitScript.user.AddBoosters(boostType, count3);
            (Popups_Base.Instance.MenuPurchaseSuccess as Popup_MenuPurchaseSuccess).SetPurchasedItem(icons[0].sprite, PurchasedItemType.Booster, count3);
            Popups_Base.Instance.MenuPurchaseSuccess.Show(true);
            EventsTracker.Instance.TrackShopBooster(LevelData.level, boostType, count3);
        }
        else
        {
            BuyGems();
        }
    }

    public void BuyGems()
    {
        Popups_Base.Instance.MenuGemsShop.Show(false);
    }

}
