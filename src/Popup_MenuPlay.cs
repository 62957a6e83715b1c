/*
 * Drives the pre-level menu, which shows the mode description, the earned stars, a hard-level
 * ribbon and three elixir toggles. ChangeUI rebuilds everything from LevelData and the user's
 * saved counts each time the menu is enabled. The Toogle methods then flip the three elixirN
 * Active flags, or open the elixir shop when the player has none. Play passes those flags to
 * GamePlay's static fields and spends one of each active elixir before it loads the game scene.
 * The flags are the only state that links the toggles to Play.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.SceneManagement;

public class Popup_MenuPlay : Popup
{
    public TextMeshProUGUI level;
    public TextMeshProUGUI description;
    public Image ribbon;
    public Sprite ribbonNormalLevel;
    public Sprite ribbonHardLevel;

    public GameObject star1;
    public GameObject star2;
    public GameObject star3;

    public GameObject elixir1;
    public GameObject elixir2;
    public GameObject elixir3;

    public Image elixir1Image;
    public Image elixir2Image;
    public Image elixir3Image;

    /// <summary>
    /// Inactive elixirs are drawn at half alpha; active ones are drawn fully opaque white.
    /// </summary>
    Color colorLocked = new Color(1,1,1,0.5f);
    Color colorUnlocked = Color.white;

    public GameObject lock1;
    public GameObject lock2;
    public GameObject lock3;
    public GameObject particles1;
    public GameObject particles2;
    public GameObject particles3;
    /// <summary>
    /// A locked flag is true when the saved count is -1; a locked elixir hides its button and shows
    /// the matching lock object.
    /// </summary>
    public bool elixir1Locked;
    public bool elixir2Locked;
    public bool elixir3Locked;
    /// <summary>
    /// These flags record what the player has switched on; Play reads them both to enable the
    /// elixir in game and to decide what to charge.
    /// </summary>
    public bool elixir1Active;
    public bool elixir2Active;
    public bool elixir3Active;
    public TextMeshProUGUI elixir1Label;
    public TextMeshProUGUI elixir2Label;
    public TextMeshProUGUI elixir3Label;
    public RateSystem rateSystem;

    public void OnEnable()
    {
        ChangeUI();
    }

    void ChangeUI()
    {
        // A boss level takes priority over the mode text; if no branch matches, the description
        // keeps its previous text.
        if(LevelData.bossType != BossType.None)
        {
            description.text = LocalizationManager.GetValueForKey("Game.LevelBoss");
        }
        else if(LevelData.mode == ModeGame.Top)
        {
            description.text = LocalizationManager.GetValueForKey("Game.LevelTop");
        }
        else if(LevelData.mode == ModeGame.Rounded)
        {
            description.text = LocalizationManager.GetValueForKey("Game.LevelRound");
        }
        else if(LevelData.mode == ModeGame.Cards)
        {
            description.text = LocalizationManager.GetValueForKey("Game.LevelCards");
        }

        // The key pads the level to three digits, so level 7 reads "Level.007.StarsCount". A
        // missing key gives 0 stars, and a value of 2 turns on star1 and star2 only.
        int stars = PlayerPrefs.GetInt(string.Format("Level.{0:000}.StarsCount", LevelData.level), 0);
        star1.SetActive(stars > 0);
        star2.SetActive(stars > 1);
        star3.SetActive(stars > 2);

        elixir1Locked = InitScript.user.elixir1.count == -1;
        elixir2Locked = InitScript.user.elixir2.count == -1;
        elixir3Locked = InitScript.user.elixir3.count == -1;
        // Every enable resets all three toggles, so no selection carries over from the last time
        // the menu was open.
        elixir1Active = false;
        elixir2Active = false;
        elixir3Active = false;

        elixir1.GetComponent<Button>().interactable = true;
        elixir2.GetComponent<Button>().interactable = true;
        elixir3.GetComponent<Button>().interactable = true;

        elixir1Label.transform.parent.gameObject.SetActive(true);
        elixir2Label.transform.parent.gameObject.SetActive(true);
        elixir3Label.transform.parent.gameObject.SetActive(true);

        // On levels 13, 15 and 30 one elixir is switched on and locked in place, with its count
        // badge hidden. Play skips charging for it on exactly these levels, so that elixir is free
        // there.
        if(LevelData.level == 13)
        {
            elixir1Active = true;
            elixir1.GetComponent<Button>().interactable = false;
            elixir1Label.transform.parent.gameObject.SetActive(false);
        }
        if(LevelData.level == 15)
        {
            elixir3Active = true;
            elixir3.GetComponent<Button>().interactable = false;
            elixir3Label.transform.parent.gameObject.SetActive(false);
        }
        if(LevelData.level == 30)
        {
            elixir2Active = true;
            elixir2.GetComponent<Button>().interactable = false;
            elixir2Label.transform.parent.gameObject.SetActive(false);
        }

        bool isHardLevel = false;
        if(LevelsMap.hardLevels.Contains(LevelData.level))
        {
            ribbon.sprite = ribbonHardLevel;
            isHardLevel = true;
        }
        else
        {
            ribbon.sprite = ribbonNormalLevel;
        }
        // A hard level shown in English gets a fixed literal title and no font change; in every
        // other case the title is the localized "Level" text followed by the number.
        if(isHardLevel && LocalizationManager.IsSetToEnglish())
        {
            level.text = "Hard Level";
        }
        else
        {
            level.text = LocalizationManager.GetValueForKey("Game.Level") + " " + LevelData.level;
            LocalizationManager.ChangeFontIfNeeded(ref level);
        }

        elixir1.SetActive(!elixir1Locked);
        lock1.SetActive(elixir1Locked);

        elixir2.SetActive(!elixir2Locked);
        lock2.SetActive(elixir2Locked);

        elixir3.SetActive(!elixir3Locked);
        lock3.SetActive(elixir3Locked);

        // The particles are turned on one second later, after the active flags below have settled.
        Invoker.InvokeDelayed(ShowParticlesDelay, 1);

        elixir1Image.color = elixir1Active ? colorUnlocked : colorLocked;
        elixir2Image.color = elixir2Active ? colorUnlocked : colorLocked;
        elixir3Image.color = elixir3Active ? colorUnlocked : colorLocked;

        EditText(elixir1Label, InitScript.user.elixir1.count);
        EditText(elixir2Label, InitScript.user.elixir2.count);
        EditText(elixir3Label, InitScript.user.elixir3.count);
    }

    void ShowParticlesDelay()
    {
        particles1.SetActive(elixir1Active);
        particles2.SetActive(elixir2Active);
        particles3.SetActive(elixir3Active);
    }

    public void Play()
    {
        // When the user's level data has no entry for the current level, the menu closes and no
        // sound or charge happens.
        if (!InitScript.user.levels.ContainsKey(LevelData.level))
        {
            CloseMenu();
            return;
        }
        SoundBase.PlayOneShot(SoundBase.Instance.ok3);
        if (InitScript.user.lives.count > 0)
        {
            // Both booster flags are cleared before the game scene loads, so the new level starts
            // with neither flag set.
            DrawLine.booster = false;
            Catapult.booster = false;

            GamePlay.showElixir1 = elixir1Active;
            GamePlay.showElixir2 = elixir2Active;
            GamePlay.showElixir3 = elixir3Active;

            // Example: on level 13 with elixir1 and elixir2 active, only elixir2 is charged,
            // because elixir1 is the free one for that level.
            if (elixir1Active && LevelData.level != 13)
            {
                InitScript.user.SpendBoosters(BoosterType.Elixir1, 1);
            }
            if (elixir2Active && LevelData.level != 30)
            {
                InitScript.user.SpendBoosters(BoosterType.Elixir2, 1);
            }
            if (elixir3Active && LevelData.level != 15)
            {
                InitScript.user.SpendBoosters(BoosterType.Elixir3, 1);
            }
            Preloading.Instance.LoadScene("game");
        }
        else
        {            
            BuyLifeShop();
        }
    }

    public void BuyLifeShop()
    {
        // The lives shop opens only when the player is below the maximum number of lives;
        // otherwise Play does nothing.
        if (InitScript.user.lives.count < InitScript.LifesMax)
            Popups_Base.Instance.MenuBuyLifes.Show();
    }

    /// <summary>
    /// A count of zero shows "+" as a prompt to buy; any other value, including -1 on a locked
    /// elixir, is shown as a number.
    /// </summary>
    public void EditText(TextMeshProUGUI label, int count)
    {
        if (count == 0)
        {
            label.text = "+";
        }
        else
        {
            label.text = string.Empty + count;
        }
    }

    #region Elixirs
    public void ToogleElixir1()
    {
        // With none left and the toggle off, the player is sent to the shop with this elixir
        // preselected. An elixir that is already active can still be switched off even when its
        // count is 0.
        if (InitScript.user.elixir1.count == 0 && !elixir1Active)
        {
            (Popups_Base.Instance.MenuElixirShop as Popup_ElixirShop).SetBoost(BoosterType.Elixir1);
            Popups_Base.Instance.MenuElixirShop.Show();
            return;
        }

        // Toggling charges nothing; spending happens only in Play, so switching on and off is
        // free.
        elixir1Active = !elixir1Active;
        particles1.SetActive(elixir1Active);
        elixir1Image.color = elixir1Active ? colorUnlocked : colorLocked;
        EditText(elixir1Label, InitScript.user.elixir1.count);
        if (elixir1Active)
        {
            SoundBase.PlayOneShot(SoundBase.Instance.boosterClick);
        }
    }
    public void ToogleElixir2()
    {
        if (InitScript.user.elixir2.count == 0 && !elixir2Active)
        {
            (Popups_Base.Instance.MenuElixirShop as Popup_ElixirShop).SetBoost(BoosterType.Elixir2);
            Popups_Base.Instance.MenuElixirShop.Show();
            return;
        }

        elixir2Active = !elixir2Active;
        particles2.SetActive(elixir2Active);
        elixir2Image.color = elixir2Active ? colorUnlocked : colorLocked;
        EditText(elixir2Label, InitScript.user.elixir2.count);
        if (elixir2Active)
        {
            SoundBase.PlayOneShot(SoundBase.Instance.boosterClick);
        }
    }
    public void ToogleElixir3()
    {
        if (InitScript.user.elixir3.count == 0 && !elixir3Active)
        {
            (Popups_Base.Instance.MenuElixirShop as Popup_ElixirShop).SetBoost(BoosterType.Elixir3);
            Popups_Base.Instance.MenuElixirShop.Show();
            return;
        }

        elixir3Active = !elixir3Active;
        particles3.SetActive(elixir3Active);
        elixir3Image.color = elixir3Active ? colorUnlocked : colorLocked;
        EditText(elixir3Label, InitScript.user.elixir3.count);
        if (elixir3Active)
        {
            SoundBase.PlayOneShot(SoundBase.Instance.boosterClick);
        }
    }
    #endregion

    public override void CloseMenu()
    {
        // The time scale is reset to 1 first, because the menu can be closed while the game is
        // paused.
        Time.timeScale = 1;
        particles1.SetActive(false);
        particles2.SetActive(false);
        particles3.SetActive(false);
        // When the menu is closed from inside the game scene, the player goes back to the map
        // instead of just dismissing the popup.
        if (SceneManager.GetActiveScene() == SceneManager.GetSceneByName("game"))
        {
            SoundBase.PlayOneShot(SoundBase.Instance.cancel);
            Preloading.Instance.LoadScene("map");
        }
        else
        {
            base.CloseMenu();
            if(rateSystem != null)
            {
                rateSystem.Hide();
            }
        }
    }
}
