/// <summary>
/// Five map icon kinds numbered 0 to 4, with Vertical as default.
/// </summary>
public enum MapIconType
{
    Vertical,
    Round,
    Cards,
    Boss,
    Hard
}
