// Stand-in for the UTNotifications local-notification plugin (no device to show notifications here).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class ScheduledNotification
    {
        public int id;
        public DateTime time;
        public string text;
    }

    public class Manager
    {
        public static readonly Manager Instance = new Manager();

        // host: the notifications waiting to fire, one per id
        public readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

        // Schedules a notification at a UTC time; one with the same id is replaced.
        public void ScheduleNotification(DateTime time, string text, int id)
        {
            scheduled.RemoveAll(n => n.id == id);
            ScheduledNotification notification = new ScheduledNotification();
            notification.id = id;
            notification.time = time;
            notification.text = text;
            scheduled.Add(notification);
            Engine.Record("Notification scheduled " + id + " at " + time.ToString("u") + ": " + text);
        }

        public void CancelNotification(int id)
        {
            if (scheduled.RemoveAll(n => n.id == id) > 0)
            {
                Engine.Record("Notification cancelled " + id);
            }
        }
    }
}
