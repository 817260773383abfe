/*
 * Shows a toast with a title, message and type through one NotificationManager that is created
 * once and shared by every call.
 */
using Notifications.Wpf;

namespace HandyTool.Helper
{
    public static class NotificationHelper
    {
        private static readonly NotificationManager Manager = new NotificationManager();

        public static void Show(string title, string message, NotificationType type)
        {
            Manager.Show(new NotificationContent { Title = title, Message = message, Type = type });
        }
    }
}
