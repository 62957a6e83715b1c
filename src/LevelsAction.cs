/// <summary>
/// Level actions numbered 0 to 2; Nothing is the default zero value.
/// </summary>
public enum LevelsAction
{
    Nothing,
    NextLevelOpen,
    NextLevelNotOpen
}
