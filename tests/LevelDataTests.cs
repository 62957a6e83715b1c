/*
 * Points the game's prefs and database at a per-process temp folder before any test runs, and
 * stops tests from running in parallel because the static LevelData and these variables are
 * shared. The test then checks level 1's loaded fields, and checks that a shorter level clears
 * rows left from the one before.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
    [ModuleInitializer]
    internal static void Init()
    {
        // The process id keeps concurrent test runs from sharing one file.
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Environment.ProcessId);
        Directory.CreateDirectory(dir);
        System.Environment.SetEnvironmentVariable("GAME_PREFS", Path.Combine(dir, "PlayerPrefs.json"));
        System.Environment.SetEnvironmentVariable("GAME_DB", Path.Combine(dir, "database.json"));
    }
}

public class LevelDataTests
{
    [Fact]
    public void LoadLevelReadsTheShippedFile()
    {
        LevelData.LoadLevel(1);

        Assert.Equal(ModeGame.Top, LevelData.mode);
        Assert.Equal(25, LevelData.limitAmount);
        Assert.Equal(3, LevelData.colors);
        Assert.Equal(new[] { "1", "2", "3" }, LevelData.catapultColorsQueue);
        Assert.Equal(new[] { 250, 750, 1500 }, new[] { LevelData.star1, LevelData.star2, LevelData.star3 });
        Assert.Equal(1, LevelData.map[0]);
        Assert.Equal(3, LevelData.map[10]);
        Assert.Contains(BallType.blue, LevelData.colorsLevel);

        // a level with fewer map rows keeps none of the rows loaded before it
        LevelData.ProcessGameDataFromString("MODE 0\nLIMIT 0/20\n1 1 2 2 3 3 1 1 2 2 3\n");
        Assert.Equal(20, LevelData.limitAmount);
        // Index 11 lies past the single row of 11 cells, so it must be zero again.
        Assert.Equal(0, LevelData.map[11]);
    }
}
