using Xunit;

public class EngineTests
{
    [Fact]
    public void CreatorBuildsLevelOnesBoard()
    {
        string output = Play.Run("press Play", "wait 6");

        Assert.Contains("status: PreTutorial", output);
        Assert.Contains("targets: 0/6", output);
        Assert.Contains("row 05:  2 2 3 3 1 1 2 2 3 3", output);
        Assert.Contains("moves: 25", output);
    }

    [Fact]
    public void LaunchedBallReachesTheGridAndPops()
    {
        string output = Play.Run("press Play", "wait 6", "press Play", "wait 1", "touch 540 1500", "drag 560 1600", "release 560 1600", "wait 3");

        Assert.Contains("moves: 24", output);
        Assert.Contains("score: 130", output);
        Assert.Contains("row 00: 1 1 2 2 3 3 . . 2 2 3", output);
    }
}
