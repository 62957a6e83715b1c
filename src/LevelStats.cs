/// <summary>
/// Saved result of one level.
/// </summary>
[System.Serializable]
public class LevelStats
{
    public int score;
    public int stars;
    public int winCount;
    public int failedCount;

    public int totalPlayedCount
    {
        get { return winCount + failedCount; }
    }
}
