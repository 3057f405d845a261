// Stand-in for the device's local-notification service: it keeps what was scheduled (nothing is ever shown);
// ClearAll cancels everything. Tests read `scheduled`.
using System;
using System.Collections.Generic;

public static class wfLocalNotifications
{
    public struct Notification
    {
        public string title;
        public string text;
        public DateTime fireDate;
    }

    public static readonly List<Notification> scheduled = new List<Notification>();

    public static void ScheduleNotification(string title, string text, DateTime fireDate)
    {
        scheduled.Add(new Notification { title = title, text = text, fireDate = fireDate });
    }

    public static void ClearAll()
    {
        scheduled.Clear();
    }
}
