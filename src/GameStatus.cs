public enum GameStatus
{
    /// <summary>
    /// Starting is 0 and the default; Win is 9, the last value.
    /// </summary>
    Starting,
    PreTutorial,
    Tutorial,
    Playing,
    Pause,
    WaitForTarget,
    WaitForFirework,
    GameOver,
    PreWin,
    Win,
    Init = Starting,
    Nothing = Starting,
}
