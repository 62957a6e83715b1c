/// <summary>
/// Error kinds numbered 0 to 3, with NoInternet as the default zero.
/// </summary>
public enum ErrorType
{
    NoInternet,
    Other,
    FullLives,
    VideoAdsFailed
}
