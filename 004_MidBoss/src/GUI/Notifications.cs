/*
 * Shows game notifications one after another, starting them at least 0.15 s apart. Add either
 * shows a notification at once or queues it behind a timer that calls Dequeue. Shown notifications
 * stack in slots from y = 100, one line apart. A slot is nulled when its notification ends, and
 * trailing empty slots are trimmed. GUI and Font must be set before the first Add.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;

namespace MidBoss.GUI
{
    public static class Notifications
    {
        public static Widget AddBefore { get; set; }
        public static GUIManager GUI { get; set; }
        public static Galsavel.Framework.Xna.Fonts.Font Font { get; set; }
        public static bool Disabled { get; set; }

        static TimeSpan nextNotificationTime;
        /// <summary>
        /// Slot list; a null entry is an empty slot that AddNotification can reuse.
        /// </summary>
        static List<GameNotification> notifications;
        static Queue<GameNotification> queuedNotifications;

        static TimeSpan notificationDelay;

        static Notifications()
        {
            notificationDelay = TimeSpan.FromSeconds(0.15);

            notifications = new List<GameNotification>();
            queuedNotifications = new Queue<GameNotification>();
        }

        public static void Add(string text, Microsoft.Xna.Framework.Color color)
        {
            if (Disabled)
                return;

            var notification = new GameNotification(text, Font, color, 0, -200, GUI.ScreenWidth + 200);
            notification.OnNotificationEnd += new NotificationEndHandler(notification_OnNotificationEnd);
            notification.Hide(false);

            // nextNotificationTime reserves the next free start time. Three Adds at t = 0 start at
            // 0, 0.15 and 0.30 s, and each later one pushes the reservation a further 0.15 s.
            if (nextNotificationTime <= Timing.RealTime)
            {
                nextNotificationTime = Timing.RealTime + notificationDelay;
                AddNotification(notification);
            }
            else
            {
                Timing.Add(new Galsavel.Framework.Time.Duration(nextNotificationTime - Timing.RealTime, null, null, null, Dequeue), TimingType.Absolute);
                queuedNotifications.Enqueue(notification);

                nextNotificationTime = nextNotificationTime + notificationDelay;
            }
        }

        /// <summary>
        /// Called by each timer; the empty check guards a timer that finds nothing queued.
        /// </summary>
        static void Dequeue(Galsavel.Framework.Time.Duration duration)
        {
            if (queuedNotifications.Count == 0)
                return;

            var notification = queuedNotifications.Dequeue();
            AddNotification(notification);
        }

        static void AddNotification(GameNotification notification)
        {
            notification.Show(false);

            int top = 100;
            int count = 0;

            // Counts filled slots from the top until the first empty or leaving one. With [A, B
            // leaving], the new notification takes B's slot at y = 100 plus one line height.
            for (int i = 0; i < notifications.Count; i++)
            {
                if (notifications[i] == null || notifications[i].Leaving)
                    break;

                top += Font.GetLineSize();
                count++;
            }

            notification.SetY(top);

            if (count < notifications.Count)
                notifications[count] = notification;
            else
                notifications.Add(notification);

            GUI.Add(notification, AddBefore);

            notification.Start();
        }

        /// <summary>
        /// Nulling instead of removing keeps the other slots' indices matching their screen rows;
        /// only trailing nulls are removed, so gaps in the middle stay for reuse.
        /// </summary>
        static void notification_OnNotificationEnd(GameNotification notification)
        {
            if (!notifications.Contains(notification))
                return;

            notifications[notifications.IndexOf(notification)] = null;

            for (int i = notifications.Count - 1; i >= 0; i--)
            {
                if (notifications[i] == null)
                    notifications.RemoveAt(i);
                else
                    return;
            }
        }
    }
}
