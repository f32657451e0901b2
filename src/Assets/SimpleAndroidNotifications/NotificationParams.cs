using System;

namespace Assets.SimpleAndroidNotifications
{
    using UnityEngine;

    /// <summary>
    /// Describes notification parameters.
    /// </summary>
    public class NotificationParams
    {
        /// <summary>
        /// Notification Id
        /// </summary>
        public int Id;

        /// <summary>
        /// After how many seconds notification will be displayed.
        /// </summary>
        public TimeSpan Delay;

        /// <summary>
        /// Notification title
        /// </summary>
        public string Title;

        /// <summary>
        /// Notification message
        /// </summary>
        public string Message;

        /// <summary>
        /// Notification ticker. Usually displayed at satus bar when notification if displayed.
        /// </summary>
        public string Ticker;

        /// <summary>
        /// Small icon type. Usually displayed at satus bar and near notification title.
        /// </summary>
        public NotificationIcon SmallIcon;

        /// <summary>
        /// Small icon color.Usually displayed at satus bar and near notification title.
        /// </summary>
        public Color SmallIconColor;

        /// <summary>
        /// Large icon name. Usually displayed at near notification title.
        /// </summary>
        public string LargeIcon;

        /// <summary>
        /// Is notificartion sound enabled.
        /// </summary>
        public bool Sound = true;

        /// <summary>
        /// Is vibration enabled.
        /// </summary>
        public bool Vibrate = true;

        /// <summary>
        /// Is light enabled.
        /// </summary>
        public bool Light = true;
    }
}
