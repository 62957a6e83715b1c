/*
 * Seeds folders with prefs and an optional remote-config.json, runs scripted sessions, and checks
 * the output and saved prefs. The checks cover achievements and their rewards, the rate prompts,
 * the update prompt driven by remote config, sound and music per scene, the settings links and the
 * language fallback.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class MetaTests
{
    // a returning player's folder: PlayerPrefs.json with the given keys, and remote-config.json when given
    static string Folder(string prefs, string remoteConfig = null)
    {
        // The prefs text follows a comma, so it must hold at least one entry.
        string dir = Play.Saved("\"Lauched\":1,\"Lifes\":5," + prefs);
        if (remoteConfig != null) File.WriteAllText(Path.Combine(dir, "remote-config.json"), remoteConfig);
        return dir;
    }

    // levels 1-15 won, so 16 is the last unlocked, and the rate-once prompt switched on for 25 gems
    static string PastLevel15(int gems)
    {
        string levels = string.Join(",", Enumerable.Range(1, 15).Select(i => $"\"Score{i}\":1000,\"Level.{i:000}.StarsCount\":1"));
        return Folder($"\"Gems\":{gems},\"Level.013.AreaUnLocked\":1,{levels}", "{\"rate_android\":true,\"rate_coins\":25}");
    }

    /// <summary>
    /// Plays level 2 and quits it through the settings, which returns to the map, where the
    /// rate-once prompt is checked.
    /// </summary>
    static readonly string[] leaveALevel = { "press LoadScene map", "press TouchLevel 2", "press Play", "wait 6",
        "press Settings.ShowSettings", "press Quit", "press Leave", "wait 1" };

    [Fact]
    public void SpendingGemsCompletesAnAchievementWhoseRewardIsClaimedOnce()
    {
        string dir = Folder("\"Lifes\":4,\"Gems\":50,\"Achievement.Spent300Coins\":290");
        // Refill spends 14 gems, which takes Shopper from 290 past 300 and sets Big Spender at
        // 14/750. The 10-gem reward then gives 50 - 14 + 10 = 46.
        string output = Play.RunIn(dir, "press LoadScene map", "press MenuBuyLifes.Show", "wait 1", "press Refill", "wait 1", "press LoadScene map", "wait 1",
            "press Claim", "wait 1", "press AchievementMapButton.Open", "wait 1", "press Claim", "state");

        Assert.Contains("achievements to claim: 1", output);
        Assert.Contains("popup Achievements: (open) Shopper | Spend 300 gems. | 300/300 | 10 | Big Spender | Spend 750 gems. | 14/750", output);
        Assert.Contains("popup RewardsClaim: (open) 10", output);
        Assert.Contains("achievements to claim: -", output);
        // the second Claim falls on the top cell, not complete: nothing more is paid
        Assert.EndsWith("gems: 46", output.Split("$ state")[1].Split("\nlives")[0].Trim());
        Assert.Contains("\"Achievement.Spent300Coins.Claimed\":1", File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json")));
    }

    [Fact]
    public void RateButtonOpensTheStorePageAndMarksRated()
    {
        string dir = Play.NewFolder();
        string output = Play.RunIn(dir, "press RateButton.Rate", "wait 1", "press Rate");

        Assert.Contains("popup Rate: (open)", output);
        Assert.Contains("> OpenURL market://details?id=com.example.app", output);
        Assert.Contains("\"Rated\":1", File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json")));
    }

    [Fact]
    public void RateOnceAfterAGamePaysTheRemoteConfigCoinsOnlyBelow30Gems()
    {
        // 20 gems is below 30, so the prompt shows, and rating adds the configured 25: 20 + 25 =
        // 45.
        string output = Play.RunIn(PastLevel15(20), leaveALevel.Append("press Rate").ToArray());
        // With 30 gems the prompt stays off.
        string rich = Play.RunIn(PastLevel15(30), leaveALevel);

        Assert.Contains("popup RateOnce: (open) Get 25 gems! | Rate the game and get 25 gems.", output);
        Assert.Contains("popup RewardsClaim: (open) 25", output);
        Assert.Contains("gems: 45", output);
        Assert.Contains("scene: map", rich);
        Assert.DoesNotContain("RateOnce", rich);
    }

    [Fact]
    public void NewerVersionInRemoteConfigPromptsAnUpdate()
    {
        // A remote version of 1.1 prompts an update, while 1.0 does not.
        string newer = Play.RunIn(Folder("\"Gems\":50", "{\"version_android\":\"1.1\"}"), "press LoadScene map", "wait 1", "press UpdateApp");
        string same = Play.RunIn(Folder("\"Gems\":50", "{\"version_android\":\"1.0\"}"), "press LoadScene map");

        Assert.Contains("popup UpdateApp: (open)", newer);
        Assert.Contains("> OpenURL market://details?id=com.example.bubbleshooter", newer);
        Assert.Contains("scene: map", same);
        Assert.DoesNotContain("UpdateApp", same);
    }

    [Fact]
    public void SoundAndMusicFollowPlayerPrefsAndTheSceneAndSettingsOpenLinks()
    {
        string output = Play.RunIn(Folder("\"Gems\":50,\"Sound\":0,\"Music\":1"), "press Settings.ShowSettings", "wait 1", "press Info", "press OpenPrivacy",
            "press LoadScene map", "press TouchLevel 1", "press Play", "press Settings.ShowSettings");

        Assert.Contains("sound: off, music bgMenu", output);
        Assert.Contains("popup Settings: (open) Info", output);
        Assert.Matches(@"> OpenURL http://www\.bubblestudio\.example/\w+_PrivacyPolicy\.html", output);
        Assert.Contains("sound: off, music bgMap", output);
        Assert.Contains("sound: off, music bgGame_", output);
        // while the level is still starting the settings stay closed
        Assert.DoesNotContain("popup Settings", output.Split("scene: game")[1]);
    }

    [Fact]
    public void UnsupportedDeviceLanguageFallsBackToEnglish()
    {
        // GAME_LANGUAGE is set to de for this run only, and the texts are expected in English.
        string output = Play.RunWith(Play.NewFolder(), "GAME_LANGUAGE", "de", "press LoadScene map", "press TouchLevel 1");

        Assert.Contains("label PlayButton: Play", output);
        Assert.Contains("sound: on, music bgMenu muted", output);
        Assert.Contains("popup MenuPlay: (open) Level 1 | Free the stars at the top!", output);
    }
}
