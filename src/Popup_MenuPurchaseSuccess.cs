/*
 * Shows a confirmation after a purchase. SetPurchasedItem chooses a localized title and sets the
 * position and size of the item icon for each purchase type, then fills in the count and sprite
 * and plays the shop sound. Continue hides the popup and reopens the popup stored in
 * previousPopup, clearing that link.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class Popup_MenuPurchaseSuccess : Popup
{
    public TextMeshProUGUI title_txt;
    public TextMeshProUGUI count_txt;
    public Image purchasing;

    public RectTransform purchasingRect;

    public GameObject countObject;

    public void SetPurchasedItem(Sprite item, PurchasedItemType type, int count)
    {
        string label = string.Empty;
        // Each case sets the label together with the icon layout, because the item sprites differ
        // in shape. For example, Gold6 is drawn at 200 by 200 and Gold1 at 75 by 75.
        switch (type)
        {
            case PurchasedItemType.Booster:
                label = LocalizationManager.GetValueForKey("GUI.PurchaseAddedBoosters");
                purchasingRect.anchoredPosition = new Vector3(0, -10, 0);
                purchasingRect.sizeDelta = new Vector2(100, 100);
                break;
            case PurchasedItemType.Potion:
                label = LocalizationManager.GetValueForKey("GUI.PurchaseAddedPotion");
                purchasingRect.anchoredPosition = new Vector3(0, -10, 0);
                purchasingRect.sizeDelta = new Vector2(100, 100);
                break;
            case PurchasedItemType.Lifes:
                label = LocalizationManager.GetValueForKey("GUI.PurchaseAddedLives");
                purchasingRect.anchoredPosition = new Vector3(10, 5, 0);
                purchasingRect.sizeDelta = new Vector2(150, 150);
                break;
            // All six gold tiers share one title and differ only in where the icon sits and how
            // large it is.
            case PurchasedItemType.Gold1:
                label = LocalizationManager.GetValueForKey("GUI.PurchaseAddedGold");
                purchasingRect.anchoredPosition = new Vector3(0, -25, 0);
                purchasingRect.sizeDelta = new Vector2(75, 75);
                break;
            case PurchasedItemType.Gold2:
                label = LocalizationManager.GetValueForKey("GUI.PurchaseAddedGold");
                purchasingRect.anchoredPosition = new Vector3(-5, -25, 0);
                purchasingRect.sizeDelta = new Vector2(110, 110);
                break;
            case PurchasedItemType.Gold3:
                label = LocalizationManager.GetValueForKey("GUI.PurchaseAddedGold");
                purchasingRect.anchoredPosition = new Vector3(-5, -20, 0);
                purchasingRect.sizeDelta = new Vector2(125, 125);
                break;
            case PurchasedItemType.Gold4:
                label = LocalizationManager.GetValueForKey("GUI.PurchaseAddedGold");
                purchasingRect.anchoredPosition = new Vector3(0, 0, 0);
                purchasingRect.sizeDelta = new Vector2(120, 120);
                break;
            case PurchasedItemType.Gold5:
                label = LocalizationManager.GetValueForKey("GUI.PurchaseAddedGold");
                purchasingRect.anchoredPosition = new Vector3(0, 0, 0);
                purchasingRect.sizeDelta = new Vector2(180, 150);
                break;
            case PurchasedItemType.Gold6:
                label = LocalizationManager.GetValueForKey("GUI.PurchaseAddedGold");
                purchasingRect.anchoredPosition = new Vector3(-10, 10, 0);
                purchasingRect.sizeDelta = new Vector2(200, 200);
                break;
            // An unlisted type leaves the title empty and keeps the icon layout from the previous
            // call.
            default:
                break;
        }
        // A count of 0 or less hides the badge, but the text is still written, so it is correct
        // the next time the badge is shown.
        countObject.SetActive(count > 0);
        count_txt.text = string.Empty + count;
        title_txt.text = label;
        purchasing.sprite = item;
        SoundBase.PlayOneShot(SoundBase.Instance.okShop, 0.8f);
    }

    public void Continue()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        Hide();
        // Clearing the link after showing the previous popup stops a later Continue from reopening
        // it again.
        if (previousPopup != null)
        {
            previousPopup.Show();
            previousPopup = null;
        }
    }
}
