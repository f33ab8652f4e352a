// Stand-in for the device's local notifications: they are kept and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense.UpgradeUI
{
    /// <summary>
    /// Device notifications scheduled by the game. There is no OS notification centre here, so the
    /// scheduled ones are kept in pendingNotifications, and logged, until cleared. Sending with an
    /// id already pending replaces that notification.
    /// </summary>
    public class LocalNotification
    {
        /// <summary>
        /// A button shown on a notification.
        /// </summary>
        public class Action
        {
        }

        public class Notification
        {
            public int id;
            public DateTime fireTime;
            public string title;
            public string message;
            public Color bgColor;
            public bool sound;
            public bool vibrate;
            public bool lights;
            public string bigIcon;
            public string soundName;
            public string channel;
            public Action[] actions;
        }

        private static readonly List<Notification> mPending = new List<Notification>();

        public static IList<Notification> pendingNotifications
        {
            get { return mPending.AsReadOnly(); }
        }

        /// <summary>
        /// pDelayMs is the time from now, in milliseconds, at which the notification shows.
        /// </summary>
        public static void SendNotification(int pId, long pDelayMs, string pTitle, string pMessage, Color pBgColor, bool pSound, bool pVibrate, bool pLights, string pBigIcon, string pSoundName, string pChannel, params Action[] pActions)
        {
            mPending.RemoveAll(pItem => pItem.id == pId);
            var notification = new Notification()
            {
                id = pId,
                fireTime = DateTime.Now.AddMilliseconds(pDelayMs),
                title = pTitle,
                message = pMessage,
                bgColor = pBgColor,
                sound = pSound,
                vibrate = pVibrate,
                lights = pLights,
                bigIcon = pBigIcon,
                soundName = pSoundName,
                channel = pChannel,
                actions = pActions
            };
            mPending.Add(notification);
            Debug.Log(string.Format("LocalNotification #{0} at {1}: {2} - {3}", pId, notification.fireTime, pTitle, pMessage));
        }

        public static void ClearNotifications()
        {
            if (mPending.Count > 0)
            {
                Debug.Log(string.Format("LocalNotification: cleared {0} pending", mPending.Count));
            }
            mPending.Clear();
        }
    }
}
