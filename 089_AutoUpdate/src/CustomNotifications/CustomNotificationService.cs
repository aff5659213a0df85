using System.Collections.Generic;
using System.Windows;

namespace AutoUpdate.CustomNotifications
{
    /// <summary>
    /// Shows each notification in a borderless topmost window of its own, placed at the bottom right
    /// of the work area, the given margins away from its edges.
    /// </summary>
    public abstract class CustomNotificationService
    {
        private readonly double marginBottom;
        private readonly double marginRight;
        private readonly Dictionary<CustomNotification, Window> windows = new Dictionary<CustomNotification, Window>();

        protected CustomNotificationService(double marginBottom, double marginRight)
        {
            this.marginBottom = marginBottom;
            this.marginRight = marginRight;
        }

        protected void ShowNotification(CustomNotification notification)
        {
            var window = new Window
            {
                Content = notification,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = null,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true
            };

            // The size is known only once the content is measured, so the window is placed then.
            window.Loaded += (sender, e) =>
            {
                Rect workArea = SystemParameters.WorkArea;
                window.Left = workArea.Right - window.ActualWidth - marginRight;
                window.Top = workArea.Bottom - window.ActualHeight - marginBottom;
            };

            windows[notification] = window;
            window.Show();
        }

        /// <summary>
        /// Closes the notification's window; a notification that is not shown (or null) is ignored.
        /// </summary>
        protected virtual void HideNotification(CustomNotification notification)
        {
            if (notification != null && windows.TryGetValue(notification, out Window window))
            {
                windows.Remove(notification);
                window.Content = null;
                window.Close();
            }
        }
    }
}
