/// <summary>
/// Boss kinds; none aliases None, both 0, and Boss1 is 1.
/// </summary>
public enum BossType
{
    None,
    Boss1,
    none = None
}
