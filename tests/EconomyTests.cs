/*
 * Runs the game through the Play helpers, mostly from a fresh folder seeded with a returning
 * player's PlayerPrefs.json. It feeds the game scripted presses and waits, then checks the printed
 * state, popups and gem counts for the lives refill timer, the gem, potion and booster shops, and
 * the daily rewards. The paid-purchase test instead starts Host.Program in this process with the
 * static store switch on. It puts that switch, the GAME_PREFS variable and the console back in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine.Purchasing;
using Xunit;

public class EconomyTests
{
    // a folder whose PlayerPrefs.json holds a returning player's saved keys
    static string Returning(Dictionary<string, object> prefs)
    {
        // The Lauched entry is written into the caller's own dictionary before it is serialized.
        string dir = Play.NewFolder();
        prefs["Lauched"] = 1;
        File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), JsonSerializer.Serialize(prefs));
        return dir;
    }

    /// <summary>
    /// Saved timestamps are Windows file times (100-nanosecond ticks since 1601, UTC) written as
    /// decimal strings, so MinutesAgo(40) gives the value for 40 minutes before now.
    /// </summary>
    static string MinutesAgo(double minutes) { return DateTime.UtcNow.AddMinutes(-minutes).ToFileTimeUtc().ToString(); }

    // levels 1 to 25 unlocked, day 1 of the rewards claimed the given number of days ago
    static Dictionary<string, object> PastLevel24(int daysSinceClaim)
    {
        // Levels 1 to 25 each get a score of 100 and level 13's time lock is marked open; only
        // levels 1 to 24 get a star count. The daily reward timestamp lies daysSinceClaim × 1440
        // minutes back, for example 4320 minutes for 3 days.
        var prefs = new Dictionary<string, object> { { "Lifes", 5 }, { "Gems", 50 }, { "Level.013.TimeUnLocked", 1 },
            { "DailyRewardList", "{\"list\":[0,1],\"timestamp\":\"" + MinutesAgo(daysSinceClaim * 1440) + "\"}" } };
        for (int i = 1; i <= 25; i++)
        {
            prefs["Score" + i] = 100;
            if (i < 25) prefs[string.Format("Level.{0:000}.StarsCount", i)] = 1;
        }
        return prefs;
    }

    [Fact]
    public void RefillTimerCountsTheTimeWhileClosed()
    {
        // two lives missing, the first refill started 40 minutes ago: one life is back, the next comes in 20 minutes
        string partly = Play.RunIn(Returning(new() { { "Lifes", 3 }, { "timerRefillLife", MinutesAgo(40) }, { "timerRefillLife_repeat", 1 } }), "state");
        // one life missing for 31 minutes: full, timer stopped
        string full = Play.RunIn(Returning(new() { { "Lifes", 4 }, { "timerRefillLife", MinutesAgo(31) } }), "state");

        // Any 1x:xx time matches, so the roughly 20 minutes left may already have ticked down a
        // little by the time state prints.
        Assert.Matches(@"lives: 4 refill in 1\d:\d\d", partly);
        Assert.Contains("lives: 5\n", full);
    }

    [Fact]
    public void TooFewGemsForLivesOrAPotionOpensTheGemShopAndSpendsNothing()
    {
        string output = Play.RunIn(Returning(new() { { "Lifes", 0 }, { "Gems", 10 } }), "press LoadScene map", "press TouchLevel 1", "press Play", "wait 1",
            "press Refill", "wait 1", "press CloseMenu", "wait 1", "press CloseMenu", "wait 1", "press ToogleElixir1", "press Play", "wait 1");

        Assert.Contains("popup MenuElixirShop: (open)", output);
        // Two gem shop openings are expected in this run: one after Refill with only 10 gems, and
        // one later in the potion steps.
        Assert.Equal(2, Regex.Matches(output, @"popup MenuGemsShop: \(open\)").Count);
        Assert.DoesNotContain("MenuPurchaseSuccess", output);
        // The negative lookaheads fail the test on any gems line other than exactly 10, any lives
        // count from 1 to 9, or any potions line other than 0 0 0.
        Assert.DoesNotMatch(@"gems: (?!10\n)|lives: [1-9]|potions: (?!0 0 0)", output);
    }

    [Fact]
    public void GemShopShowsStorePricesAndAnUnpaidBuyFails()
    {
        string output = Play.Run("press LoadScene map", "press MenuGemsShop.Show", "wait 1", "press Buy 2", "wait 1", "state");

        Assert.Contains("popup MenuGemsShop: (open) $0.99 | $1.99 | $3.99 | $7.99 | $14.99 | $29.99", output);
        Assert.Contains("popup MenuPurchaseFailed: (open)", output);
        Assert.DoesNotContain("MenuPurchaseSuccess", output);
        Assert.DoesNotContain("gems: 160", output);
    }

    [Fact]
    public void GemShopCreditsThePackWhenTheStoreAnswersPaid()
    {
        string prefs = Environment.GetEnvironmentVariable("GAME_PREFS");
        // The prefs file points at a fresh folder for this run only; the old value is kept so the
        // finally block can put it back.
        Environment.SetEnvironmentVariable("GAME_PREFS", Path.Combine(Play.NewFolder(), "PlayerPrefs.json"));
        var console = Console.Out;
        var output = new StringWriter();
        StandardPurchasingModule.answerPaidForTests = true;
        try
        {
            Console.SetOut(output);
            // The game starts in this process, so the purchasing module reads the static
            // answerPaidForTests switch set above.
            Host.Program.Start();
            // The starting count is read after Start, so the check below tests a difference: pack
            // 2 must add exactly 110 gems.
            int gems = InitScript.user.gems.count;
            foreach (var line in new[] { "press LoadScene map", "press MenuGemsShop.Show", "wait 1", "press Buy 2", "wait 1" })
                Host.Program.Command(line);

            Assert.Contains("popup MenuPurchaseSuccess: (open) Gems added!", output.ToString());
            Assert.Contains("gems: " + (gems + 110), output.ToString());
        }
        finally
        {
            // The tests share one process and run one at a time, so a switch left on or a
            // redirected prefs path would leak into the next test.
            StandardPurchasingModule.answerPaidForTests = false;
            Environment.SetEnvironmentVariable("GAME_PREFS", prefs);
            Console.SetOut(console);
        }
    }

    [Fact]
    public void PotionAndBoosterShopsSellForGems()
    {
        string output = Play.RunIn(Returning(new() { { "Lifes", 5 }, { "Gems", 60 } }),
            "press LoadScene map", "press TouchLevel 1", "press ToogleElixir1", "press Play", "wait 1", "press Continue", "wait 1",
            "press Play", "wait 6", "key Escape", "wait 1", "press AddFireBooster", "wait 1", "press BuyBoost1");

        Assert.Contains("popup MenuPurchaseSuccess: (open) Potion added! | 1", output);
        Assert.Contains("popup MenuBoostShop: (open) Fire Booster | Burns through every bubble in its way. | 38 | 96 | 155", output);
        Assert.Contains("popup MenuPurchaseSuccess: (open) Boosters added! | 3", output);
        Assert.Contains("boosters: fire 3 magic 0 rainbow 0", output);
        // Starting from 60 gems, three fire boosters at 38 leave 22, so the final 11 means the
        // potion took the other 11.
        Assert.Contains("gems: 11", output);
    }

    [Fact]
    public void TooFewGemsForBoostersOpensTheGemShop()
    {
        var prefs = new Dictionary<string, object> { { "Lifes", 5 }, { "Gems", 100 } };
        // With 100 gems, the third booster pack, priced 155 in the booster shop above, cannot be
        // paid for.
        string output = Play.RunIn(Returning(prefs), "press LoadScene map", "press TouchLevel 1", "press Play", "wait 6", "key Escape", "wait 1",
            "press AddFireBooster", "wait 1", "press BuyBoost3", "wait 1", "state");

        Assert.Contains("popup MenuGemsShop: (open)", output);
        Assert.Contains("boosters: fire 0 magic 0 rainbow 0", output);
        Assert.DoesNotMatch(@"gems: (?!100\n)", output);
    }

    [Fact]
    public void DailyRewardOfferedOnMapEntryClaimsTheNextDayOnce()
    {
        // Day 1 was claimed a day ago, so day 2 is the open one, and its reward of 4 turns 50 gems
        // into 54. Pressing it again after reopening the popup must do nothing.
        string output = Play.RunIn(Returning(PastLevel24(1)), "press LoadScene map", "wait 1", "press ClaimDay Day2", "wait 3", "press CloseMenu", "wait 1",
            "press ShowDailyRewardPopup", "press ClaimDay Day2");

        Assert.Contains("popup DailyRewards: (open) Day 1 | Day 2", output);
        Assert.Contains("daily reward badge: on", output);
        Assert.Contains("daily rewards: 1 claimed, 2 open", output);
        Assert.Contains("popup DailyRewardsClaim: (open) Day 2 | 4", output);
        Assert.Contains("gems: 54", output);
        Assert.Contains("daily reward badge: off", output);
        Assert.Contains("not interactable: Day2", output);

        // day 15's potion is still locked: a rainbow booster comes instead
        var day15 = PastLevel24(1);
        // Indexes 0 to 14 are already in the list, and Elixir1 at -1 keeps that potion locked.
        day15["DailyRewardList"] = "{\"list\":[0,1,2,3,4,5,6,7,8,9,10,11,12,13,14],\"timestamp\":\"" + MinutesAgo(1440) + "\"}";
        day15["Elixir1"] = -1;
        string lockedPotion = Play.RunIn(Returning(day15), "press LoadScene map", "wait 1", "press ClaimDay Day15");
        Assert.Contains("popup DailyRewardsClaim: (open) Day 15 | 1", lockedPotion);
        Assert.Contains("boosters: fire 0 magic 0 rainbow 1", lockedPotion);
    }

    [Fact]
    public void DailyRewardsMarkMissedDaysAndStayLockedBelowLevel25()
    {
        // Three days after the day 1 claim, days 2 and 3 count as missed and day 4 is open.
        string missed = Play.RunIn(Returning(PastLevel24(3)), "press LoadScene map");
        string locked = Play.Run("press LoadScene map", "press ShowDailyRewardPopup");

        Assert.Contains("daily rewards: 1 claimed, 2 missed, 3 missed, 4 open", missed);
        Assert.Contains("popup DailyRewardsLocked: (open)", locked);
        Assert.Contains("daily reward badge: off", locked);
    }
}
