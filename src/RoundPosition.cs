/// <summary>
/// Round positions; none shares Center's value 0, while Left is 1 and Right 2.
/// </summary>
public enum RoundPosition
{
    Center,
    Left,
    Right,
    none = Center
}
