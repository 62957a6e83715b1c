/*
 * Each test opens one level in test mode through Play, waits 6.5 after loading, then plays shots
 * and checks printed board rows, score, combo, boss, bug and shooter lines. Shot is one straight
 * shot as a command array, Shots repeats it, and LastScore reads the final score. Some tests split
 * the output on the echoed "$ state" or "$ press Play" lines so an assertion only looks at what
 * was printed after a given command. A test sometimes runs two levels, each in a new folder.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Obstacles, special balls, pots and bugs, character power and boss levels, played in test mode with straight shots.
public class PlaySpecialTests
{
    /// <summary>
    /// Touch and release at the same point, then a wait of 4; the array is shared, so callers only
    /// concatenate it into new arrays.
    /// </summary>
    static readonly string[] Shot = { "touch 540 1600", "release 540 1600", "wait 4" };

    /// <summary>
    /// Enumerable.Repeat yields the same array n times and SelectMany flattens it, so Shots(2) is
    /// six commands: touch, release, wait, touch, release, wait.
    /// </summary>
    static string[] Shots(int n) { return Enumerable.Repeat(Shot, n).SelectMany(s => s).ToArray(); }

    // opens the level straight from test mode, as a tester would
    static string Level(int n, params string[] commands) { return Level(n, "", commands); }

    /// <summary>
    /// prefs is appended straight after the OpenLevel number, so it must be empty or begin with a
    /// comma, as in ",\"Lauched\":1".
    /// </summary>
    static string Level(int n, string prefs, string[] commands)
    {
        return Play.RunIn(Play.Saved("\"TestMode\":1,\"OpenLevel\":" + n + prefs), new[] { "press LoadScene game", "wait 6.5" }.Concat(commands).ToArray());
    }

    /// <summary>
    /// Takes the last "score: " number printed; Last throws when no score line was printed at all.
    /// </summary>
    static int LastScore(string output) { return int.Parse(Regex.Matches(output, @"score: (\d+)").Last().Groups[1].Value); }

    [Fact]
    public void CupsBreakAfterTheirHitsAndChainsComeOffWhenNeighboursPop()
    {
        // Two shots at level 8: row 09 is expected first with the value 39 in its fifth cell, then
        // with that cell empty.
        string cups = Level(8, Shots(2));
        Assert.Contains("row 09:  4 5 5 1 39 . 2 4 4 5", cups);
        Assert.Contains("row 09:  4 5 5 1 . . 2 4 4 5", cups);

        // Three shots at level 6; row 06 first shows a chained 3 beside plain 3s.
        string chains = Level(6, Shots(3));
        Assert.Contains("row 06: 5 5 5 . . . 3 3+chain 3 4 4", chains);
        // a chained ball of the popped colour only loses its chain
        Assert.Contains("row 06: 5 5 5 . . . . 3 . 4 4", chains);
    }

    [Fact]
    public void BombOfDepthThreeClearsThreeRingsAroundIt()
    {
        // One shot: in row 10 the Bomb at the sixth cell takes three cells on each side with it,
        // so the second, third, fourth, sixth, seventh and eighth places around it and the Bomb
        // itself become empty; row 07 is cleared in part too.
        string output = Level(26, Shot);
        Assert.Contains("row 10: 5 1 1 2 2 Bomb 3 4 4 5 5", output);
        Assert.Contains("row 10: 5 1 . . . . . . . 5 5", output);
        Assert.Contains("row 07:  1 2 Bomb . . . . 5 5 1", output);
    }

    [Fact]
    public void ChameleonRecoloursTheBallsAroundItToTheShooterColour()
    {
        // One shot at level 9; rows 08 and 09 are expected to hold 4s around the cleared cell.
        string output = Level(9, Shot);
        Assert.Contains("row 08: 5 5 1 1 4 4 4 4 5 5 1", output);
        Assert.Contains("row 09:  5 5 1 4 4 . 4 4 5 5", output);
    }

    [Fact]
    public void PlusThreeAddsMovesAndFireworkAndElectricClear()
    {
        // One shot at level 13 is expected to raise the moves to 32.
        string plus = Level(13, Shot);
        Assert.Contains("moves: 32", plus);
        // the fireworks land at random places
        string row9 = Regex.Matches(plus, "row 09:.*").Last().Value;
        Assert.DoesNotContain("Firework", row9);
        Assert.DoesNotContain("Plus_3", row9);

        // One shot at level 11; a row 05 line beginning with a dash must be printed.
        string electric = Level(11, Shot);
        Assert.Contains("row 05: -", electric);
    }

    [Fact]
    public void FreezeRoseAndTeleport()
    {
        // Four shots at level 10 must leave some ball with the freeze mark.
        Assert.Contains("3+freeze", Level(10, Shots(4)));

        string rose = Level(18, Shots(4));
        Assert.Contains("row 10: . . . . . Rose . . . . .", rose);
        // five roses in touch burst
        Assert.Contains("row 09:  4 4 5 5 . 5 2 Rose 2 3", rose);

        // the teleport sends each ball to a free place and closes after three
        string teleport = Level(16, Shots(3));
        // No row 10 line may begin with five empty cells and a 1.
        Assert.DoesNotContain("row 10: . . . . . 1", teleport);
        Assert.Contains("row 09:  4 5 5 1 1 . 3 4 4 5", teleport);
    }

    [Fact]
    public void FallingBallsScoreInThePotsAndBugsFollowTheCombo()
    {
        // One shot and then an extra wait of 4, so the falling balls can land and the bug line can
        // go from "0 0 -" to "0 0 0".
        string output = Level(3, Shot.Concat(new[] { "wait 4" }).ToArray());
        Assert.Contains("bugs: 0 0 -", output);
        Assert.Contains("bugs: 0 0 0", output);
        // the pop alone scores 15 a ball; the rest is the mushrooms' 100 and the bugs' 25
        Assert.True(LastScore(output) > 1000);
    }

    [Fact]
    public void FullMeterMakesAliceHitTheBossAndLoadABomb()
    {
        // Five shots fill the meter, Play closes the Alice tip, and one more shot follows.
        string output = Level(20, Shots(5).Concat(new[] { "press Play", "wait 1" }).Concat(Shots(1)).ToArray());
        Assert.Contains("combo: 6 meter 6", output);
        Assert.Contains("boss: Cloud meter 1/5, au", output);
        Assert.Contains("popup Tutorial_aliceBooster(Clone): Tip | Alice loaded a bomb for you: shoot it! | Play", output);
        Assert.Contains("shooter: Bomb", output);
    }

    [Fact]
    public void BossMeterFillsWithCombosThenTheBossCloudsBalls()
    {
        // A state print after the fourth shot and another after the fifth let the cloud counts be
        // compared.
        string output = Level(20, Shots(4).Concat(new[] { "state" }).Concat(Shot).Concat(new[] { "state" }).ToArray());
        Assert.Contains("boss: Cloud meter 4/5", output);
        Assert.Contains("boss: Cloud meter 5/5, magic", output);
        Assert.Contains("popup Tutorial_cloudBoss(Clone): Tip | The boss hides bubbles behind clouds", output);
        var states = output.Split("$ state");
        // states[1] lies between the two state commands and is cut at the first "$ touch", so only
        // the first board print counts; states[2] is everything after the second, and it must hold
        // more clouds.
        Assert.True(Regex.Matches(states[2], @"\+cloud").Count > Regex.Matches(states[1].Split("$ touch")[0], @"\+cloud").Count);
    }

    [Fact]
    public void OutOfMovesOnABossLevelIsLost()
    {
        // a returning player who has seen the boss and Alice tutorials, so nothing pauses the shots
        string output = Level(14, ",\"Lauched\":1,\"Tutorial_cloudBoss\":1,\"Tutorial_aliceBooster\":1",
            Enumerable.Repeat(new[] { "touch 540 1600", "release 540 1600", "wait 2.5" }, 40).SelectMany(s => s).Append("wait 5").ToArray());
        Assert.Contains("status: GameOver", output);
        Assert.Contains("moves: 0", output);
    }

    [Fact]
    public void ABallLandingNextToASpikeBursts()
    {
        // One shot aimed towards the left, followed by a state print.
        string output = Level(25, "touch 250 1000", "release 250 1000", "wait 4", "state");
        Assert.Contains("moves: 33", output);
        // No row 11 may be printed at any point, so the landed ball never stays.
        Assert.DoesNotContain("row 11:", output);
        // Index 1 is the text after the state command, so this row is the board left after the
        // burst.
        Assert.Contains("row 10: 5 Spike 1 2 2 3 3 4 4 Spike 5", output.Split("$ state")[1]);
    }

    [Fact]
    public void FullMeterLoadsTheCatColourChangeAndTheRabbitFireBall()
    {
        // Six shots at level 22 fill the meter for the Cat.
        string cat = Level(22, Shots(6));
        Assert.Contains("popup Tutorial_catBooster(Clone): Tip | The Cat loaded a colour change for you: shoot it! | Play", cat);
        Assert.Contains("shooter: ColorChange", cat);

        // Fire stock 3 is saved, six shots fill the meter, Play closes the tip, and one shot fires
        // the Rabbit's ball.
        string rabbit = Level(30, ",\"Lauched\":1,\"Tutorial_cloudBoss\":1,\"FireBooster\":3", Shots(6).Concat(new[] { "press Play", "wait 1" }).Concat(Shot).ToArray());
        Assert.Contains("popup Tutorial_rabbitBooster(Clone): Tip | The Rabbit loaded a fire ball for you: shoot it! | Play", rabbit);
        Assert.Contains("shooter: Rabbit", rabbit);
        // the Rabbit's ball is free: the bought Fire stock stays
        Assert.Contains("shooter: . next", rabbit.Split("$ press Play")[1]);
        // The stock line must show 3 and never 2, so launching the Rabbit's ball took nothing from
        // the bought Fire.
        Assert.Contains("boosters: fire 3", rabbit);
        Assert.DoesNotContain("fire 2", rabbit);
    }
}
