/*
 * Exercises the game board by starting the built game through Play with saved preferences that
 * open a chosen level in test mode, typing commands, and matching lines of the printed state. Each
 * run uses a new folder, so nothing carries over between runs, even when one test calls Level
 * twice. Level puts the scene load before the given commands, and Shot packs a whole shot into one
 * string. Assertions search the whole output, so they show that a state was printed at some
 * moment, not that it was the last one.
 */
using System.IO;
using System.Linq;
using Xunit;

public class PlayBoardTests
{
    // opens a level straight in the game scene through test mode
    static string Level(int level, params string[] commands)
    {
        // Saved wraps the members in braces, so for level 12 the file reads
        // {"TestMode":1,"OpenLevel":12}; the scene load comes first so every given command runs in
        // the game scene.
        return Play.RunIn(Play.Saved("\"TestMode\":1,\"OpenLevel\":" + level), new[] { "press LoadScene game" }.Concat(commands).ToArray());
    }

    /// <summary>
    /// The embedded newlines still give three separate commands, because Play joins all commands
    /// with "\n" before writing them to standard input.
    /// </summary>
    static string Shot(int x, int y) { return "touch " + x + " " + y + "\nrelease " + x + " " + y + "\nwait 3"; }

    [Fact]
    public void BoardShowsTheIntroAndTutorialThenStarts()
    {
        // The waits let the intro and tutorial popups show before Play is pressed, after which the
        // status, shooter and next ball are checked.
        string output = Level(1, "wait 2", "wait 3", "press Play", "wait 1");

        Assert.Contains("popup MenuPreTutorial: (open) Free the stars at the top!", output);
        Assert.Contains("popup Tutorial_1(Clone): Tip", output);
        Assert.Contains("status: Playing", output);
        Assert.Contains("shooter: 1 next 2", output);

        // A second, separate run checks the starting layout of level 29, with clouded, chained and
        // big cards already in the rows.
        output = Level(29, "wait 8");
        Assert.Contains("row 03:  5 5 5 Card+cloud 1 1 2 Card+cloud+chain 2 3", output);
        Assert.Contains("row 05:  1 1 1 2 2 2 3 Card_Big Card_Big 4", output);
        Assert.Contains("targets: 0/6", output);
    }

    [Fact]
    public void AimBouncesOffTheWallAndSpendsAMove()
    {
        // The drag moves the pointer away from the touch point before the release, and the shot is
        // expected to bounce once and spend one move.
        string output = Level(2, "wait 8", "touch 540 1500", "drag 1040 1000", "release 1040 1000", "wait 3");

        Assert.Contains("1 wall bounces", output);
        Assert.Contains("moves: 26", output);
        Assert.Contains("row 07:  . . . . . . . . 2 .", output);
    }

    [Fact]
    public void MatchPopsWhatHangsFallsAndCombosRaiseScoreAndStars()
    {
        // Two shots after Play; the expected score of 130 and combo of 2 are exact values for this
        // level and these aim points.
        string output = Level(1, "wait 6", "press Play", "wait 1", Shot(560, 1600), Shot(730, 1436));

        Assert.Contains("score: 130 stars 0", output);
        Assert.Contains("combo: 2 meter 2", output);
        Assert.Contains("row 02: 1 2 2 3 3 . . . . . .", output);
        Assert.Contains("row 00: 1 1 2 2 3 3 . . . . 3", output);
        // Only the star count is pinned here, to 1 or 2, whatever the score in that line.
        Assert.Matches("score: \\d+ stars [12]", output);
    }

    [Fact]
    public void GridScrollsUpWhenBallsHangBelowTheView()
    {
        // The state command between the shots prints the board, so the first grid line shows row 0
        // before the second shot moves it to row 1.
        string output = Level(12, "wait 8", Shot(540, 1500), "state", Shot(540, 1500));

        Assert.Contains("grid: from row 0", output);
        Assert.Contains("row 13:  . . . . 2 . . . . .", output);
        Assert.Contains("grid: from row 1", output);
    }

    [Fact]
    public void ShooterSwapsWithTheSecondAndThePotionSlot()
    {
        // PointerDown comes before the swap press, and the expected shooter lines go 2 next 3,
        // then 3 next 2 after the swap, then 2 next 5 after the shot.
        string output = Level(2, "wait 8", "press PointerDown", "press ChangeBallForBox boxSecond", "wait 1", Shot(540, 1500));

        Assert.Contains("shooter: 2 next 3", output);
        Assert.Contains("shooter: 3 next 2", output);
        Assert.Contains("shooter: 2 next 5", output);

        // A second run reaches level 1 through the map with one saved Elixir2 and toggles it
        // before Play, which gives a third ball; the booster slot swap then trades the shooter and
        // the third ball, 1 and 3.
        output = Play.RunIn(Play.Saved("\"Lauched\":1,\"Lifes\":5,\"Elixir2\":1"), "press LoadScene map", "press TouchLevel 1", "press ToogleElixir2", "press Play", "wait 6", "press Play", "wait 3",
            "press PointerDown", "press ChangeBallForBox boxBooster");
        Assert.Contains("shooter: 1 next 2 third 3", output);
        Assert.Contains("shooter: 3 next 2 third 1", output);
    }

    [Fact]
    public void SwapNeedsATapThatBeganOnTheSlot()
    {
        // The first swap press has no PointerDown before it and the second follows a drag, so
        // neither should swap; only the last PointerDown and press pair may.
        string output = Level(2, "wait 8", "press ChangeBallForBox boxSecond", "press PointerDown", "drag 500 1000", "press ChangeBallForBox boxSecond",
            "wait 1", "press PointerDown", "press ChangeBallForBox boxSecond");

        // only the last tap swaps
        Assert.True(output.IndexOf("shooter: 3 next 2") > output.LastIndexOf("$ press PointerDown"));
    }

    [Fact]
    public void ModesCountTheirOwnTargets()
    {
        // Top: freed row-0 stars
        Assert.Contains("targets: 2/6", Level(1, "wait 6", "press Play", "wait 1", Shot(560, 1600)));
        // Cards: the card under the popped band falls free
        Assert.Contains("targets: 1/5", Level(7, "wait 8", "press PointerDown", "press ChangeBallForBox boxSecond", "wait 1", Shot(159, 1524)));
        // Rounded: the grid turns around the centre ball
        Assert.Contains("grid: turned 16", Level(4, "wait 8", Shot(700, 1500)));
    }

    [Fact]
    public void RoundedLevelKeepsItsLowestRowAndABoosterReachesTheGrid()
    {
        // Level 10 is expected to print a row 16, checked one wait after loading.
        Assert.Contains("row 16: . . . . . . 2 2 2 2 3 . . . . . .", Level(10, "wait 1"));

        // Level 4 with a saved Fire stock of 9; after one plain shot, AddFireBooster loads a fire
        // ball, which is shot at a different point so it reaches the grid.
        string output = Play.RunIn(Play.Saved("\"TestMode\":1,\"OpenLevel\":4,\"Lauched\":1,\"FireBooster\":9"), "press LoadScene game", "wait 8", Shot(540, 1600), "wait 1",
            "press AddFireBooster", "wait 1", Shot(540, 1290), "wait 1");
        Assert.Contains("row 16: . . . . . . . . 1 . . . . . . . .", output);
        Assert.Contains("row 10: . . . . . . 1 5 . 2 2 . . . . . .", output);
    }

    [Fact]
    public void NoShotBeforePlayOrWhenAimedDownwards()
    {
        // The first touch and release happen before Play while the status is PreTutorial; the
        // second release is far below the touch, so neither should launch a ball.
        string output = Level(1, "wait 6", "touch 540 1500", "release 540 1500", "press Play", "wait 1", "touch 540 1500", "release 540 100", "wait 2");

        Assert.Contains("status: PreTutorial", output);
        // Exactly one aim line with dots is allowed across the whole run.
        Assert.Single(output.Split('\n'), l => l.StartsWith("aim: ") && l.Contains("dots"));
        Assert.DoesNotContain("moves: 24", output);
        Assert.DoesNotContain("shooter: . next 2", output);
    }
}
