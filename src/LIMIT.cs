/// <summary>
/// Limit kinds with one member, MOVES, explicitly set to zero, the default.
/// </summary>
public enum LIMIT
{
    MOVES = 0
}
