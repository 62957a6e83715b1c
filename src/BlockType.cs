/// <summary>
/// Block kinds starting at 38, so normal is 39 and steel 40.
/// </summary>
public enum BlockType
{
    broken = 38,
    normal,
    steel,
}
