/// <summary>
/// Rating states with explicit values -1, 0 and 1; NotRated is the default.
/// </summary>
public enum Rating
{
    RatedDenied = -1,
    NotRated = 0,
    Rated = 1
}
