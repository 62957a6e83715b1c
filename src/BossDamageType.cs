public enum BossDamageType
{
    /// <summary>
    /// ClearTheTop is the only value; it is 0, which is also the default.
    /// </summary>
    ClearTheTop,
    oneItem = ClearTheTop,
}
