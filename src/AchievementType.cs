/// <summary>
/// Enumerates twenty-five achievement goals, numbered 0 to 24 by declaration order, so inserting a
/// member shifts the integer value of every member after it.
/// </summary>
public enum AchievementType
{
    CompleteLvl10,
    Free50Cards,
    Score100_000Points,
    Get10Stars,
    Pop500Bubbles,
    Make75HugeHits,
    Unlock7Episodes,
    CompleteLvl50,
    Free150Cards,
    Score750_000Points,
    Use10Boosters,
    Use10Potions,
    Get100Stars,
    Pop2500Bubbles,
    CompleteLvl100,
    Free300Cards,
    Score1_500_000Points,
    Use25Boosters,
    Use25Potions,
    FailSameLevel10Times,
    Spent300Coins,
    WinLvlWith20Bubbles,
    Spent750Coins,
    Watch25Ads,
    CompleteLvl200,
}
