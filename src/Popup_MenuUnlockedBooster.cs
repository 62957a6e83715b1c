/*
 * Announces a newly unlocked booster or elixir. SetBooster picks a localized title and a sprite
 * for the type, and both Continue and close load the map scene; the only difference is the sound
 * each one plays.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class Popup_MenuUnlockedBooster : Popup {
	public TextMeshProUGUI title_txt;
    public Image purchasing;

	public Sprite FireBooster_Sprite;
	public Sprite MagicBooster_Sprite;
	public Sprite RainbowBooster_Sprite;

    public Sprite Elixir1Booster_Sprite;
    public Sprite Elixir2Booster_Sprite;
    public Sprite Elixir3Booster_Sprite;


    public void SetBooster(BoosterType boostType)
    {
        // A type with no case here leaves the title and sprite from the previous call unchanged.
        switch(boostType)
        {
            case BoosterType.FireBooster: title_txt.text = LocalizationManager.GetValueForKey("GUI.BoosterFire");
                purchasing.sprite = FireBooster_Sprite;
                break;
            case BoosterType.MagicBooster: title_txt.text = LocalizationManager.GetValueForKey("GUI.BoosterMagic");
                purchasing.sprite = MagicBooster_Sprite;
                break;
            case BoosterType.RainbowBooster: title_txt.text = LocalizationManager.GetValueForKey("GUI.BoosterRainbow");
                purchasing.sprite = RainbowBooster_Sprite;
                break;
            case BoosterType.Elixir1:
                title_txt.text = LocalizationManager.GetValueForKey("GUI.Elixir1");
                purchasing.sprite = Elixir1Booster_Sprite; break;
            case BoosterType.Elixir2:
                title_txt.text = LocalizationManager.GetValueForKey("GUI.Elixir2");
                purchasing.sprite = Elixir2Booster_Sprite; break;
            case BoosterType.Elixir3:
                title_txt.text = LocalizationManager.GetValueForKey("GUI.Elixir3");
                purchasing.sprite = Elixir3Booster_Sprite; break;
        }
    }

    public void Continue()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        Preloading.Instance.LoadScene("map");
    }

    /// <summary>
    /// Closing does not return to an earlier popup; like Continue, it sends the player to the map.
    /// </summary>
    public override void CloseMenu()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.cancel);
        Preloading.Instance.LoadScene("map");
    }
}
