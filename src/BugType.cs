/// <summary>
/// Three bug kinds, Bug1 to Bug3, numbered 0 to 2.
/// </summary>
public enum BugType
{
    Bug1,
    Bug2,
    Bug3
}
