// Stand-in for the Notifications.Wpf package, which the NuGet registry here does not serve.
// Only the members that HandyTool calls: NotificationType, NotificationContent and
// NotificationManager.Show, which shows the title and message in a small toast window.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Notifications.Wpf
{
    public enum NotificationType
    {
        Information,
        Success,
        Warning,
        Error
    }

    public class NotificationContent
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public NotificationType Type { get; set; }
    }

    public class NotificationManager
    {
        /// <summary>
        /// May be called from any thread: the toast is built on the application's dispatcher.
        /// </summary>
        public void Show(object content)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() => ShowToast(content)));
        }

        private static void ShowToast(object content)
        {
            // In this stub, content other than a NotificationContent fails this cast, unlike
            // Notifications.Wpf, which can also show custom content.
            var notification = (NotificationContent)content;
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = notification.Title, FontWeight = FontWeights.Bold, Foreground = Brushes.White });
            panel.Children.Add(new TextBlock { Text = notification.Message, TextWrapping = TextWrapping.Wrap, Foreground = Brushes.White, Margin = new Thickness(0, 6, 0, 0) });
            var toast = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Topmost = true,
                ShowActivated = false,
                Width = 320,
                SizeToContent = SizeToContent.Height,
                Background = new SolidColorBrush(ColorOf(notification.Type)),
                Content = panel
            };
            toast.Loaded += (s, e) =>
            {
                var area = SystemParameters.WorkArea;
                // In this stub every toast takes the same bottom-right spot, so toasts shown
                // together overlap, unlike Notifications.Wpf, which stacks them in its own area.
                toast.Left = area.Right - toast.ActualWidth - 10;
                toast.Top = area.Bottom - toast.ActualHeight - 10;
            };
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                toast.Close();
            };
            toast.Show();
            timer.Start();
        }

        private static Color ColorOf(NotificationType type)
        {
            switch (type)
            {
                case NotificationType.Success: return Color.FromRgb(0x2E, 0x7D, 0x32);
                case NotificationType.Warning: return Color.FromRgb(0xEF, 0x6C, 0x00);
                case NotificationType.Error: return Color.FromRgb(0xC6, 0x28, 0x28);
                default: return Color.FromRgb(0x15, 0x65, 0xC0);
            }
        }
    }
}
