/*
 * Daily reward popup. Start labels each button with the localized day word and its number, and
 * OnEnable moves the scrollbar according to the highest claimed day. ClaimDay grants the reward
 * for the pressed button's day, but only with internet access and only when the network time's
 * local date equals the device date; otherwise an error popup opens and nothing is granted. After
 * a grant the claim popup shows the item's sprite and amount, the button is marked rewarded, the
 * day is stored on the user and the shared state is refreshed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;

public class Popup_DailyRewards : Popup {

    public DailyRewardButton[] buttons;
    public Scrollbar scrollBar;

    public Sprite life;
    public Sprite gems;
    public Sprite fireBooster;
    public Sprite rainbowBooster;
    public Sprite magicBooster;
    public Sprite elixir1;
    public Sprite elixir2;
    public Sprite elixir3;

    void Start () {
        
        // The localized word is looked up once for all buttons, and the trailing space separates
        // it from the number, giving labels such as "Day" + " " + 7.
        string locD = LocalizationManager.GetValueForKey("GUI.Day") + " ";

        foreach (var button in buttons) {

            button.label.text = locD + button.day;

            LocalizationManager.ChangeFontIfNeeded(ref button.label);
        }
    }

    public void OnEnable() {
        // The highest claimed day is scaled over 29 and clamped to 0–1, then inverted: day 15
        // gives 1 − 15/29 ≈ 0.48, and day 29 or later gives 0.
        scrollBar.value = 1f - Mathf.Clamp(InitScript.user.dailyRewards.list.Max() / 29f, 0f, 1f);
    }

    public void ClaimDay(DailyRewardButton button) {

        // Checked before any reward is given, so an offline press changes nothing.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            (Popups_Base.Instance.Error as Popup_Error).Show(ErrorType.NoInternet);
            return;
        }

        // When the local date from network time differs from the device's date, the claim is
        // refused with the generic error and nothing is granted.
        System.DateTime time = NetworkTime.GetUtcTime().ToLocalTime();
        if(time.Date != System.DateTime.Now.Date) {
            (Popups_Base.Instance.Error as Popup_Error).Show(ErrorType.Other);
            return;
        }

        SoundBase.PlayOneShot(SoundBase.Instance.dailyRewardsButton);

        Popup_DailyRewardsClaim claim = Popups_Base.Instance.DailyRewardsClaim as Popup_DailyRewardsClaim;

        // Each day from 1 to 30 has a fixed reward. A day with no case grants nothing, yet it
        // still reaches the marking and recording steps after the switch.
        switch (button.day) {

            case 1: InitScript.user.AddLife(1, true); claim.Show(life, 1, button.day); break;
            case 2: InitScript.user.AddGems(4); claim.Show(gems, 4, button.day); break;
            case 3: InitScript.user.AddLife(1, true); claim.Show(life, 1, button.day); break;
            case 4: InitScript.user.AddGems(5); claim.Show(gems, 5, button.day); break;
            case 5: InitScript.user.AddBoosters(BoosterType.RainbowBooster, 1); claim.Show(rainbowBooster, 1, button.day); break;
            case 6: InitScript.user.AddLife(2, true); claim.Show(life, 2, button.day); break;

            case 7: InitScript.user.AddBoosters(BoosterType.Elixir1, 1); claim.Show(elixir1, 1, button.day); break;

            case 8: InitScript.user.AddGems(6); claim.Show(gems, 6, button.day); break;
            case 9: InitScript.user.AddGems(6); claim.Show(gems, 6, button.day); break;

            case 10:
                // A count of −1 marks a booster not yet unlocked, because the level-complete popup
                // unlocks boosters only from −1. A count of 0 or more therefore gives the fire
                // booster; otherwise a rainbow booster replaces it. Day 30 repeats this rule.
                if (InitScript.user.fireBooster.count >= 0) {
                InitScript.user.AddBoosters(BoosterType.FireBooster, 1);
                claim.Show(fireBooster, 1, button.day);
            } else {
                InitScript.user.AddBoosters(BoosterType.RainbowBooster, 1);
                claim.Show(rainbowBooster, 1, button.day);
            }
            break;

            case 11: InitScript.user.AddLife(2, true); claim.Show(life, 2, button.day); break;

            case 12: InitScript.user.AddGems(6); claim.Show(gems, 6, button.day); break;

            case 13:
                // The same unlock rule applies here: elixir 3 when unlocked, else elixir 1. Day 25
                // repeats it.
                if (InitScript.user.elixir3.count >= 0) {
                    InitScript.user.AddBoosters(BoosterType.Elixir3, 1);
                    claim.Show(elixir3, 1, button.day);
                } else {
                    InitScript.user.AddBoosters(BoosterType.Elixir1, 1);
                    claim.Show(elixir1, 1, button.day);
                }
                break;

            case 14: InitScript.user.AddLife(1, true); claim.Show(life, 1, button.day); break;

            case 15:
                // Elixir 1 when unlocked, otherwise a rainbow booster.
                if (InitScript.user.elixir1.count >= 0) {
                InitScript.user.AddBoosters(BoosterType.Elixir1, 1);
                claim.Show(elixir1, 1, button.day);
            } else {
                InitScript.user.AddBoosters(BoosterType.RainbowBooster, 1);
                claim.Show(rainbowBooster, 1, button.day);
            }
            break;

            case 16: InitScript.user.AddGems(7); claim.Show(gems, 7, button.day); break;

            case 17: 
                // Elixir 2 when unlocked, otherwise elixir 1. Day 23 repeats it.
                if (InitScript.user.elixir2.count >= 0) {
                    InitScript.user.AddBoosters(BoosterType.Elixir2, 1);
                    claim.Show(elixir2, 1, button.day);
                } else {
                    InitScript.user.AddBoosters(BoosterType.Elixir1, 1);
                    claim.Show(elixir1, 1, button.day);
                }
                break;

            case 18: InitScript.user.AddLife(2, true); claim.Show(life, 2, button.day); break;

            case 19: InitScript.user.AddBoosters(BoosterType.Elixir1, 1); claim.Show(elixir1, 1, button.day); break;

            case 20:
                // Magic booster when unlocked, otherwise a rainbow booster.
                if (InitScript.user.magicBooster.count >= 0) {
                InitScript.user.AddBoosters(BoosterType.MagicBooster, 1);
                claim.Show(magicBooster, 1, button.day);
            } else {
                InitScript.user.AddBoosters(BoosterType.RainbowBooster, 1);
                claim.Show(rainbowBooster, 1, button.day);
            }
            break;

            case 21: InitScript.user.AddGems(8); claim.Show(gems, 8, button.day); break;
            case 22: InitScript.user.AddLife(3, true); claim.Show(life, 3, button.day); break;

            case 23:
                if (InitScript.user.elixir2.count >= 0) {
                    InitScript.user.AddBoosters(BoosterType.Elixir2, 1);
                    claim.Show(elixir2, 1, button.day);
                } else {
                    InitScript.user.AddBoosters(BoosterType.Elixir1, 1);
                    claim.Show(elixir1, 1, button.day);
                }
                break;

            case 24: InitScript.user.AddGems(8); claim.Show(gems, 8, button.day); break;

            case 25:
                if (InitScript.user.elixir3.count >= 0) {
                    InitScript.user.AddBoosters(BoosterType.Elixir3, 1);
                    claim.Show(elixir3, 1, button.day);
                } else {
                    InitScript.user.AddBoosters(BoosterType.Elixir1, 1);
                    claim.Show(elixir1, 1, button.day);
                }
                break;

            case 26: InitScript.user.AddBoosters(BoosterType.RainbowBooster, 1); claim.Show(rainbowBooster, 1, button.day); break;
            case 27: InitScript.user.AddLife(2, true); claim.Show(life, 2, button.day); break;
            case 28: InitScript.user.AddBoosters(BoosterType.Elixir1, 1); claim.Show(elixir1, 1, button.day); break;
            case 29: InitScript.user.AddGems(10); claim.Show(gems, 10, button.day); break;

            case 30:
                if (InitScript.user.fireBooster.count >= 0) {
                InitScript.user.AddBoosters(BoosterType.FireBooster, 1);
                claim.Show(fireBooster, 1, button.day);
            } else {
                InitScript.user.AddBoosters(BoosterType.RainbowBooster, 1);
                claim.Show(rainbowBooster, 1, button.day);
            }
            break;
        }

        // The button is marked and the day recorded only after the grant, and the early returns
        // above skip both.
        button.SetRewarded();
        InitScript.user.AddDailyReward(button.day);

        InitScript.UpdateState();
    }
}
