using System;
using System.Collections.Generic;
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Local notifications. There is no device notification service here, so the notices that
    /// would be scheduled are kept in a list and logged.
    /// </summary>
    public static class LocalNotificationManager
    {
        #region variable

        /// <summary>
        /// One notice as the device would get it.
        /// </summary>
        public class NotificationDataSet
        {
            public string title;
            public string message;
            /// <summary>
            /// Seconds from the moment it was registered.
            /// </summary>
            public int delaySeconds;
            public DateTime fireDateTime;
        }

        private static List<NotificationDataSet> _scheduled = new List<NotificationDataSet>();
        private static bool initialized = false;

        #endregion

        #region method

        /// <summary>
        /// Copy of the notices scheduled now, in the order they were registered.
        /// </summary>
        public static List<NotificationDataSet> scheduled
        {
            get
            {
                return new List<NotificationDataSet>(_scheduled);
            }
        }

        public static void init()
        {
            if (!initialized)
            {
                initialized = true;
                Debug.Log("LocalNotification: init");
            }
        }

        public static void CancelAll()
        {
            Debug.Log("LocalNotification: cancel all (" + _scheduled.Count + ")");
            _scheduled.Clear();
        }

        /// <summary>
        /// Schedules message to show seconds from now, titled with the application title for the
        /// language.
        /// </summary>
        public static void Register(SystemLanguage language, string message, int seconds)
        {
            NotificationDataSet data = new NotificationDataSet();
            data.title = TextChangeByLanguageBase.getApplicationTitle(language);
            data.message = message;
            data.delaySeconds = seconds;
            data.fireDateTime = DateTime.Now.AddSeconds(seconds);
            _scheduled.Add(data);
            Debug.Log("LocalNotification: \"" + data.title + "\" \"" + message + "\" in " + seconds + " s (" + data.fireDateTime.ToString("yyyy/MM/dd HH:mm:ss") + ")");
        }

        #endregion
    }
}
