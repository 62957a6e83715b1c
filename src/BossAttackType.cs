/// <summary>
/// Boss attack kinds; none shares Chain's value 0, so the two compare equal.
/// </summary>
public enum BossAttackType
{
    Chain,
    Cloud,
    none = Chain
}
