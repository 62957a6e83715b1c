/// <summary>
/// Game modes; Adventure, Points, Classic, Lifes and Normal all alias Top at 0, so Rounded is 1 and
/// Cards 2.
/// </summary>
public enum ModeGame
{
    Top,
    Rounded,
    Cards,
    Adventure = Top,
    Points = Top,
    Classic = Top,
    Lifes = Top,
    Normal = Top,
}
