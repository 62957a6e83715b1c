public enum BossDamageType
{
    /// <summary>
    /// This is the only member; it has value 0, which is also the default.
    /// </summary>
    ClearTheTop,
}
