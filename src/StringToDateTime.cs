using System;

public static class StringToDateTime
{
    /// <summary>
    /// Reads a UTC file time in 100-nanosecond ticks since 1601, as written by
    /// DateTime.Now.ToFileTimeUtc().ToString(). An empty or unreadable string gives 1601-01-01, so
    /// it counts as older than any stored time.
    /// </summary>
    public static DateTime ToDateTime(string timestamp)
    {
        long ticks;
        long.TryParse(timestamp, out ticks);
        return DateTime.FromFileTimeUtc(ticks);
    }
}
