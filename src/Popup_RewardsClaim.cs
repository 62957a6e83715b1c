/*
 * Shows one shared reward popup in three forms: a gold amount with a small or a large icon, or a
 * heart. Each entry point sets the sprite, background color and counter visibility before calling
 * Show, so the last call decides how the popup looks.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SmartLocalization;
using TMPro;

public class Popup_RewardsClaim : Popup
{
    public GameObject paska;

    public GameObject counter;

    public Image image;

    public Sprite heart;

    public Sprite gold;

    public Sprite goldSmall;

    public Color goldBg;

    public Color heartBg;

    public Image bg;

    public TextMeshProUGUI count_txt;

    public void ShowGoldsSmall(int count)
    {
        image.sprite = goldSmall;
        // The gold forms turn the counter and paska objects on because ShowHeart turns them off,
        // and the popup is reused between the two.
        counter.SetActive(true);
        paska.SetActive(true);
        bg.color = goldBg;
        count_txt.text = count.ToString();
        Show(false);
    }

    public void ShowGolds(int count)
    {
        image.sprite = gold;
        counter.SetActive(true);
        paska.SetActive(true);
        bg.color = goldBg;
        count_txt.text = count.ToString();
        Show(false);
    }
    public void ShowHeart(bool addPrevious = false)
    {
        image.sprite = heart;
        bg.color = heartBg;
        // The heart form has no amount, so the counter is hidden and count_txt keeps its old
        // value.
        counter.SetActive(false);
        paska.SetActive(false);
        Show(addPrevious);
    }
}
