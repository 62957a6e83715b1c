/*
 * Starts from an empty folder, picks level 1 on the map and presses Play, expecting the game
 * scene, four lives and the first row.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void MapLevelOnePlaySpendsALifeAndOpensTheGame()
    {
        string output = Play.Run("press LoadScene map", "press TouchLevel 1", "press Play", "wait 6");

        Assert.Contains("popup MenuPlay: (open) Level 1", output);
        Assert.Contains("scene: game", output);
        Assert.Contains("lives: 4", output);
        Assert.Contains("row 00: 1 1 2 2 3 3 1 1 2 2 3", output);
    }
}
