// Stand-in for Plugin.LocalNotification: a shown request is kept in the list of scheduled notifications (one per id)
// and printed. No system notification is posted.
using System;
using System.Collections.Generic;

namespace Plugin.LocalNotification
{
    public class NotificationRequest
    {
        public int NotificationId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string ReturningData { get; set; }

        public NotificationRequestSchedule Schedule { get; } = new NotificationRequestSchedule();
    }

    public class NotificationRequestSchedule
    {
        public DateTime? NotifyTime { get; set; }

        public NotificationRepeat RepeatType { get; set; }
    }

    public enum NotificationRepeat
    {
        No,
        Daily
    }

    public static class NotificationCenter
    {
        public static NotificationService Current { get; } = new NotificationService();
    }

    public sealed class NotificationService
    {
        readonly List<NotificationRequest> scheduled = new List<NotificationRequest>();

        // The notifications waiting to fire, as the phone would hold them.
        public IReadOnlyList<NotificationRequest> Scheduled
        {
            get
            {
                lock (scheduled)
                {
                    return scheduled.ToArray();
                }
            }
        }

        // A request with the id of a scheduled one replaces it.
        public void Show(NotificationRequest request)
        {
            lock (scheduled)
            {
                scheduled.RemoveAll(r => r.NotificationId == request.NotificationId);
                scheduled.Add(request);
            }
            Console.WriteLine($"[Notification] scheduled {request.Title} at {request.Schedule.NotifyTime:yyyy-MM-dd HH:mm}, {request.Schedule.RepeatType}");
        }
    }
}
