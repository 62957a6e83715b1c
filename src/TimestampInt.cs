/// <summary>
/// Serializable pair of an integer count and a timestamp held as a string.
/// </summary>
[System.Serializable]
public struct TimestampInt
{
    public int count;
    public string timestamp;
}
