/*
 * Each test seeds a folder with saved progress and runs the game there with scripted presses, keys
 * and waits. It checks the printed lines for the menu-to-map-to-level flow, locked and time-locked
 * levels, potions, easier level variants, the back key, test mode and the new-area popup. Running
 * twice in one folder shows what the first run saved.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// Menu, map and level flow (J1-J7, J25, J26).
public class FlowTests
{
    // a folder whose PlayerPrefs file holds levels 1..won won with 2 stars, plus the given entries
    static string Saved(int won, string extra = "")
    {
        // Level i gets score 1000 and two stars under a zero-padded key such as
        // Level.012.StarsCount, and won 0 leaves only the base entries. The extra text goes after
        // those entries and may repeat a key such as Lifes; the tests expect its later value to
        // take effect.
        var levels = Enumerable.Range(1, won).Select(i => $"\"Score{i}\":1000,\"Level.{i:000}.StarsCount\":2");
        return Play.Saved(string.Join(",", levels.Append("\"Lauched\":1,\"Lifes\":5,\"Gems\":50" + extra)));
    }

    [Fact]
    public void ReturningRunFindsTheFirstRunsProgress()
    {
        string dir = Play.NewFolder();
        string first = Play.RunIn(dir, "press Play");
        string second = Play.RunIn(dir, "state");

        Assert.Contains("level: 1 mode Top", first);
        Assert.DoesNotContain("Come back", first);
        // The first run's Play spent one life, and the refill timer keeps counting from that save.
        Assert.Contains("lives: 4 refill in 29:", second);
        Assert.Contains("Notification scheduled 2", second);
        Assert.Contains("Advertisement.Initialize", second);
    }

    [Fact]
    public void MenuPlayGoesToTheMapOnceLevelTwoIsOpen()
    {
        string output = Play.RunIn(Saved(1), "press Play");

        Assert.Contains("scene: map", output);
        Assert.Contains("map level 2: 0 stars", output);
        // One won level opens level 2, so levels 3 to 30 stay locked.
        Assert.Contains("map locked: 3-30", output);
    }

    [Fact]
    public void MapTapShowsTheLevelAndPlayWithoutLivesOpensTheLifeShop()
    {
        // Level 14 lies beyond the last open level and must show no popup, unlike level 12.
        string output = Play.RunIn(Saved(12, ",\"Lifes\":0"), "press Play", "press TouchLevel 14", "press TouchLevel 12", "wait 1", "press Play");

        Assert.Contains("map level 13: 0 stars time-locked", output);
        Assert.DoesNotContain("(open) Level 14", output);
        Assert.Contains("popup MenuPlay: (open) Hard Level | Free the stars at the top! | + | + | + | 2 stars", output);
        Assert.Contains("popup MenuBuyLifes: (open)", output);
        Assert.DoesNotContain("scene: game", output);
    }

    [Fact]
    public void PotionsAreBoughtSpentAndAppliedOrGivenFree()
    {
        string output = Play.RunIn(Saved(14, ",\"Elixir1\":0,\"Elixir2\":1,\"Elixir3\":0,\"Level.013.TimeUnLocked\":1"),
            "press Play", "press TouchLevel 2", "press ToogleElixir1", "wait 1", "press CloseMenu", "wait 1", "press ToogleElixir2", "press Play", "wait 10");
        string free = Play.RunIn(Saved(14, ",\"Elixir3\":2,\"Level.013.TimeUnLocked\":1"), "press Play", "press TouchLevel 15", "press Play", "wait 12");

        Assert.Contains("popup MenuElixirShop: (open) Sniper Potion", output);
        Assert.Contains("potions: 0 0 0", output);
        Assert.Contains("third", output);
        Assert.Contains("moves: 42", free);
        Assert.DoesNotContain("potions: 0 0 1", free);
    }

    [Fact]
    public void EasierVariantFollowsTheFailCountOrTheModificationKey()
    {
        // Level 12 is expected to have 38 moves after 3 failures and 42 after 6. The modification
        // key gives level 27 42 moves, while level 27 played plainly after 26 wins has 36.
        Assert.Contains("moves: 38", Play.RunIn(Saved(12, ",\"TestMode\":1,\"OpenLevel\":12,\"Level.012.FailedCount\":3"), "press LoadScene game"));
        Assert.Contains("moves: 42", Play.RunIn(Saved(12, ",\"TestMode\":1,\"OpenLevel\":12,\"Level.012.FailedCount\":6"), "press LoadScene game"));
        Assert.Contains("moves: 42", Play.RunIn(Saved(1, ",\"TestMode\":1,\"OpenLevel\":27,\"OpenLevelModification\":1"), "press LoadScene game"));
        Assert.Contains("moves: 36", Play.RunIn(Saved(26), "press Play", "press CloseMenu", "wait 1", "press TouchLevel 27", "press Play"));
    }

    [Fact]
    public void BackKeyLeavesTheLevelThenTheMapThenQuits()
    {
        string output = Play.RunIn(Saved(1), "press Play", "press TouchLevel 1", "wait 1", "key Escape", "wait 1", "press TouchLevel 2", "press Play",
            "wait 8", "key Escape", "wait 1", "key Escape", "wait 1", "key Escape", "wait 1", "press Leave", "wait 1", "key Escape", "wait 1", "key Escape");
        string area = Play.RunIn(Saved(12, ",\"Level.013.TimeUnLocked\":1"), "press Play", "press TouchLevel 13", "key Escape", "wait 1");

        Assert.Contains("popup MenuPlay: Level 1", output);
        // Keeping only leave-popup lines and status lines starting with P (Playing, Pause) gives
        // the open, pause and resume order spelled out next.
        string[] leave = output.Split('\n').Where(l => l.StartsWith("popup MenuLeave: ") || l.StartsWith("status: P")).ToArray();
        Assert.Equal(new[] { "status: Playing", "popup MenuLeave: (open) Quit the level? | Quit", "status: Pause", "popup MenuLeave: Quit the level? | Quit", "status: Playing",
            "popup MenuLeave: -", "popup MenuLeave: (open) Quit the level? | Quit", "status: Pause" }, leave);
        string[] scenes = output.Split('\n').Where(l => l.StartsWith("scene: ")).ToArray();
        // The back key walks from game to map to menu, and one more press on the menu quits, which
        // is the last output line.
        Assert.Equal(new[] { "scene: menu", "scene: map", "scene: game", "scene: map", "scene: menu" }, scenes);
        Assert.EndsWith("> Quit", output.Trim());
        Assert.Contains("popup AreaUnlocked: -", area);
        Assert.DoesNotContain("MenuPlay", area);
        // Only the text after the map scene is checked, since the run begins in the menu.
        Assert.DoesNotContain("scene: menu", area.Substring(area.IndexOf("scene: map")));
    }

    [Fact]
    public void TestModeOpensTheLevelOnceWithoutSpendingALife()
    {
        string dir = Saved(0, ",\"TestMode\":1,\"OpenLevel\":5");
        string test = Play.RunIn(dir, "press Play");
        // The second run in the same folder opens level 1, so the test-mode level is used once,
        // and only that second Play costs a life.
        string next = Play.RunIn(dir, "press Play");

        Assert.Contains("level: 5 mode Top", test);
        Assert.DoesNotContain("lives: 4", test);
        Assert.Contains("level: 1 mode Top", next);
        Assert.Contains("lives: 4", next);
    }

    [Fact]
    public void TimeLockedLevelOpensForGemsOrWhenTheTimerEnds()
    {
        string poor = Play.RunIn(Saved(12, ",\"Gems\":5"), "press Play", "press TouchLevel 13", "press 13.Click", "wait 1", "press PlayOn");
        string paid = Play.RunIn(Saved(12), "press Play", "press 13.Click", "wait 1", "press PlayOn", "wait 1");
        // The timer start lies two hours and a second back, and the level is expected to open on
        // start without any gems being paid.
        string start = DateTime.UtcNow.AddHours(-2).AddSeconds(-1).ToFileTimeUtc().ToString();
        string waited = Play.RunIn(Saved(12, ",\"timerLockedLevel\":\"" + start + "\",\"timerLockedLevel_value\":13"), "press Play");

        Assert.Contains("popup MenuUnlockMoreLevels: (open) 1 | 59 |", poor);
        Assert.Contains("Notification scheduled 1", poor);
        Assert.Contains("popup MenuGemsShop: (open)", poor);
        // 50 gems minus the unlock price leaves 39, so the unlock costs 11.
        Assert.Contains("gems: 39", paid);
        Assert.Contains("Notification cancelled 1", paid);
        Assert.Contains("map level 13: 0 stars\n", paid);
        Assert.Contains("map level 13: 0 stars\n", waited);
    }

    [Fact]
    public void NewAreaPopupShowsOnlyOnTheFirstMapEntry()
    {
        string dir = Saved(12, ",\"Level.013.TimeUnLocked\":1,\"Score13\":1");
        string first = Play.RunIn(dir, "press Play", "wait 1", "press CloseMenu", "wait 1", "key Escape", "wait 1", "press Play");
        string again = Play.RunIn(dir, "press Play");

        // Assert.Single with a predicate fails on zero matching lines or on two.
        Assert.Single(first.Split('\n'), l => l.StartsWith("popup AreaUnlocked: (open)"));
        Assert.DoesNotContain("AreaUnlocked", again);
    }
}
