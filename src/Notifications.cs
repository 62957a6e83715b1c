using System;
using SmartLocalization;
using UTNotifications;

/// <summary>
/// Local notifications for the game, one per GameNotificationType, with the type as the id.
/// </summary>
public class Notifications
{
    /// <summary>
    /// Delay of the reminder scheduled when the player leaves the game.
    /// </summary>
    static readonly TimeSpan comeBackDelay = new TimeSpan(3, 0, 0, 0);

    public static void ScheduleNotification(GameNotificationType type)
    {
        DateTime time = DateTime.UtcNow;
        switch (type)
        {
            case GameNotificationType.RefilledLives:
                time += InitScript.timerRefillLife.GetTotalTimeLeft();
                break;
            case GameNotificationType.UnlockedLevels:
                time += InitScript.timerLockedLevel.GetTimeLeft();
                break;
            case GameNotificationType.ComeBack:
                time += comeBackDelay;
                break;
            case GameNotificationType.DailyReward:
                // The next reward comes with the next UTC day.
                time = time.Date.AddDays(1);
                break;
        }
        Manager.Instance.ScheduleNotification(time, LanguageManager.Instance.GetTextValue("Notification." + type), (int)type);
    }

    public static void CancelNotification(GameNotificationType type)
    {
        Manager.Instance.CancelNotification((int)type);
    }
}
