/// <summary>
/// Character kinds; none shares Alice's value 0, so the two compare equal.
/// </summary>
public enum CharacterType
{
    Alice,
    Rabbit,
    Cat,
    none = Alice
}
