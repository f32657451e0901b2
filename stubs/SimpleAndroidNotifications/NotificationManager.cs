// Stand-in for the Simple Android Notifications plug-in (Assets.SimpleAndroidNotifications; its
// NotificationParams.cs is in src): scheduled notifications are kept in Scheduled as
// "<delay seconds>s <title>: <message>" until CancelAll; nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Heart
    }

    public static class NotificationManager
    {
        public static readonly List<string> Scheduled = new List<string>();

        public static void SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon icon)
        {
            Scheduled.Add(delay.TotalSeconds + "s " + title + ": " + message);
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
        }
    }
}
