/*
 * Plays bought boosters, wins, losses and the in-game menus, each level opened directly through
 * RunLevel, which also hands back the folder. Reading PlayerPrefs.json from that folder after the
 * run shows what the game saved, such as stars, failures and achievements. Stock makes a returning
 * player with five lives and elixirs at -1; tests append their own gems and booster counts, where
 * 0 opens the shop and -1 leaves the booster unused. Lose and WinLevelOne are ready command lists
 * for running out of moves and for clearing level 1.
 */
using System.IO;
using System.Linq;
using Xunit;

// Bought boosters, winning, losing and the in-game settings, each level opened directly in test mode.
public class PlayWinLoseTests
{
    /// <summary>
    /// The trailing comma lets a test add more members after it.
    /// </summary>
    const string Stock = "\"Lauched\":1,\"Lifes\":5,\"Elixir1\":-1,\"Elixir2\":-1,\"Elixir3\":-1,";

    static string RunLevel(int level, string prefs, out string dir, params string[] commands)
    {
        // The given prefs go before TestMode and OpenLevel, so they must be empty or end with a
        // comma.
        dir = Play.Saved(prefs + "\"TestMode\":1,\"OpenLevel\":" + level);
        return Play.RunIn(dir, new[] { "press LoadScene game", "wait 6" }.Concat(commands).ToArray());
    }

    /// <summary>
    /// Play waits for the process to exit before returning, so this reads the file as the game last
    /// wrote it.
    /// </summary>
    static string Prefs(string dir) { return File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json")); }

    /// <summary>
    /// Every shot starts its touch at 540,1500 whatever the release point; only the release takes x
    /// and y, then the given wait.
    /// </summary>
    static string[] Shot(int x, int y, int wait) { return new[] { "touch 540 1500", "release " + x + " " + y, "wait " + wait }; }

    // shots that stack on the left edge and pop nothing much, until the moves run out
    static string[] Lose(int shots) { return Enumerable.Range(0, shots).SelectMany(i => Shot(100, 1216, 1)).Append("wait 10").ToArray(); }

    // the first three balls of level 1 are blue, green and red: one shot at each stripe frees six stars
    static readonly string[] WinLevelOne = new[] { "press Play", "wait 1" }.Concat(Shot(560, 1600, 8)).Concat(Shot(687, 1600, 8))
        .Concat(Shot(349, 1600, 10)).Concat(Enumerable.Repeat("wait 1", 12)).Append("wait 8").ToArray();

    [Fact]
    public void BoughtFireIsSpentAtLaunchZeroStockOpensTheShopLockedDoesNothing()
    {
        // Fire stock 1 is loaded and spent at launch, so the stock line shows 0; Rainbow at -1
        // gives no Rainbow shooter, and Magic at 0 opens the booster shop.
        string output = RunLevel(2, Stock + "\"Gems\":50,\"FireBooster\":1,\"MagicBooster\":0,\"RainbowBooster\":-1,", out _,
            new[] { "press AddFireBooster", "wait 1" }.Concat(Shot(540, 1290, 8)).Concat(new[] { "press AddRainbowBooster", "wait 1", "press AddMagicBooster" }).ToArray());

        Assert.Contains("shooter: Fire next 2", output);
        Assert.Contains("boosters: fire 0 magic 0 rainbow -1", output);
        Assert.DoesNotContain("shooter: Rainbow", output);
        Assert.Contains("popup MenuBoostShop: (open) Color Crush Booster", output);
    }

    [Fact]
    public void LevelSixHandsOutARainbowThatCostsNothing()
    {
        // A saved Rainbow stock of 2 on level 6: the Rainbow shooter appears, yet "rainbow 1"
        // never does, so the stock is not reduced.
        string output = RunLevel(6, Stock + "\"Gems\":50,\"FireBooster\":-1,\"MagicBooster\":-1,\"RainbowBooster\":2,", out _, Shot(540, 1290, 4));

        Assert.Contains("shooter: Rainbow next", output);
        Assert.DoesNotContain("rainbow 1", output);
    }

    [Fact]
    public void WinFiresTheLeftMovesSavesStarsAndUnlocksTheNextLevel()
    {
        // The folder is kept so the saved stars and achievement keys can be read after the win.
        string output = RunLevel(1, "", out string dir, WinLevelOne.Append("press Next").ToArray());

        Assert.Contains("status: Win", output);
        Assert.Contains("moves: 0", output);
        Assert.Contains("popup MenuYouWon: (open) You won!", output);
        Assert.Matches(@"popup MenuComplete: \(open\) Level 1 \| \d+ .*\| 3 stars", output);
        Assert.Contains("map level 1: 3 stars", output);
        Assert.Contains("map level 2: 0 stars", output);
        Assert.Contains("\"Level.001.StarsCount\":3", Prefs(dir));
        Assert.Contains("\"Achievement.Get10Stars\":3", Prefs(dir));
    }

    [Fact]
    public void WinningLevelFiveUnlocksTheRainbowBooster()
    {
        // Three shots, the last followed by a wait of 30, then Next and Continue lead back to the
        // map with the Rainbow booster unlocked at 3.
        string output = RunLevel(5, "", out _, Shot(398, 1186, 8).Concat(Shot(635, 1186, 8)).Concat(Shot(100, 1186, 30))
            .Concat(new[] { "press Next", "press Continue" }).ToArray());

        Assert.Contains("popup MenuUnlockedBooster: (open) Rainbow Booster", output);
        Assert.Contains("boosters: fire -1 magic -1 rainbow 3", output);
        Assert.Contains("scene: map", output);
    }

    [Fact]
    public void OutOfMovesSellsFiveMoreOnceThenTooFewGemsOpenTheShopAndTheLossIsSaved()
    {
        // After 25 losing shots, Play buys five moves and gems drop from 20 to 6; after 8 more,
        // Play meets too few gems and opens the gems shop; the Settings press that follows must
        // open no Settings popup.
        string output = RunLevel(1, Stock + "\"Gems\":20,\"FireBooster\":-1,\"MagicBooster\":-1,\"RainbowBooster\":0,", out string dir,
            new[] { "press Play", "wait 1" }.Concat(Lose(25)).Append("press Play").Concat(Lose(8))
            .Concat(new[] { "press Play", "press CloseMenu", "press CloseMenu", "wait 3", "press Settings.ShowSettings", "press CloseMenu" }).ToArray());

        Assert.Contains("popup MenuPreGameOver: (open)", output);
        Assert.Contains("moves: 5", output);
        Assert.Contains("shooter: Rainbow", output);
        Assert.Contains("gems: 6", output);
        Assert.Contains("popup MenuGemsShop: (open)", output);
        Assert.Contains("popup MenuOutOfBalls: (open) Out of bubbles!", output);
        Assert.Contains("popup MenuGameOver: (open) Free the stars at the top!", output);
        Assert.DoesNotContain("popup Settings", output);
        Assert.Contains("scene: map", output);
        Assert.Contains("\"Level.001.FailedCount\":1", Prefs(dir));
    }

    [Fact]
    public void TheThirdRetryRecommendsTheMagicBooster()
    {
        // Retry, Play at the level menu, wait, then Play again to close the tutorial before the
        // next losing run.
        var again = new[] { "press Retry", "press Play", "wait 6", "press Play", "wait 1" };
        string output = RunLevel(1, Stock + "\"Gems\":50,\"FireBooster\":-1,\"MagicBooster\":0,\"RainbowBooster\":-1,", out _,
            new[] { "press Play", "wait 1" }.Concat(Lose(25)).Concat(again).Concat(Lose(25)).Concat(again).Concat(Lose(25)).Append("press Retry").ToArray());

        Assert.Contains("popup MenuPlay: (open) Level 1", output);
        Assert.Contains("lives: 3", output);
        Assert.Contains("popup RecommendBooster: (open)", output);
    }

    [Fact]
    public void SettingsPauseRetryAndQuitWithNoLivesRetryOpensTheLivesShop()
    {
        // With no lives saved, Retry and Leave in the pause menu open the lives shop; after both
        // menus close, Quit and Leave end on the map.
        string output = RunLevel(2, "\"Lauched\":1,\"Lifes\":0,", out _, "press Settings.ShowSettings", "press Retry", "press Leave",
            "press CloseMenu", "press CloseMenu", "wait 1", "press Settings.ShowSettings", "press Quit", "press Leave");

        Assert.Contains("status: Pause", output);
        Assert.Contains("popup MenuLeave: (open) Retry the level? | Retry", output);
        Assert.Contains("popup MenuBuyLifes: (open)", output);
        Assert.Contains("popup MenuLeave: (open) Quit the level? | Quit", output);
        Assert.Contains("scene: map", output);
    }
}
