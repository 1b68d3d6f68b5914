using System.Globalization;

/// <summary>
/// Texts of times, speeds and ranges for the panels.
/// </summary>
public static class Formatter
{
    private const int Minute = 60;
    private const int Hour = 60 * Minute;
    private const int Day = 24 * Hour;

    /// <summary>
    /// A duration in seconds as its two largest units, e.g. "2d 5h", "1h 30m", "45s".
    /// </summary>
    public static string TimeToString(int seconds)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        int days = seconds / Day;
        int hours = seconds % Day / Hour;
        int minutes = seconds % Hour / Minute;
        int secs = seconds % Minute;
        if (days > 0)
        {
            return Join(days, "d", hours, "h");
        }
        if (hours > 0)
        {
            return Join(hours, "h", minutes, "m");
        }
        if (minutes > 0)
        {
            return Join(minutes, "m", secs, "s");
        }
        return secs + DDayLocalization.GetString("s");
    }

    /// <summary>
    /// A duration in seconds as hours:minutes:seconds, e.g. "27:04:09".
    /// </summary>
    public static string TimeToStringHms(int seconds)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        return string.Format("{0:00}:{1:00}:{2:00}", seconds / Hour, seconds % Hour / Minute, seconds % Minute);
    }

    /// <summary>
    /// A movement speed of the configs (hundredths of a cell per second) in cells per second.
    /// </summary>
    public static string MovementSpeedToString(float speed)
    {
        return Cells(speed);
    }

    /// <summary>
    /// An attack range of the configs (hundredths of a cell) in cells.
    /// </summary>
    public static string AttackRangeToString(float range)
    {
        return Cells(range);
    }

    private static string Join(int first, string firstUnit, int second, string secondUnit)
    {
        string text = first + DDayLocalization.GetString(firstUnit);
        return second > 0 ? text + " " + second + DDayLocalization.GetString(secondUnit) : text;
    }

    private static string Cells(float hundredths)
    {
        return (hundredths * 0.01f).ToString("0.##", CultureInfo.InvariantCulture);
    }
}
