/// <summary>
/// Four notification kinds numbered 0 to 3; RefilledLives is the default zero.
/// </summary>
public enum GameNotificationType
{
	RefilledLives,
    UnlockedLevels,
    ComeBack,
    DailyReward
}
