/*
 * Shows a promotion as a Windows Forms tray balloon, the form the factory picks below Windows 10.
 * Show fills the tray icon from the details and an application resource, sends every click route
 * to one handler, and displays the balloon. A click hides the icon and then runs the action URL.
 */
using MiraLor.BrivoVia;
using System;
using System.Windows.Forms;

namespace AutoUpdate.Notifications
{
    internal class OfficeSuiteBalloonTipNotification : Notification
    {
        const int DisplayTimeoutMs = 20000;

        readonly NotifyIcon _notifyIcon;
        NotificationDetails _notificationDetails;

        readonly string iconPath;

        public OfficeSuiteBalloonTipNotification(NotificationDetails notificationDetails, string iconPath)
        {
            _notifyIcon = new NotifyIcon();
            _notificationDetails = notificationDetails ?? throw new ArgumentNullException(nameof(notificationDetails));
            this.iconPath = iconPath;
        }

        internal override void Show()
        {
            _notifyIcon.BalloonTipTitle = _notificationDetails.Title;
            _notifyIcon.BalloonTipText = _notificationDetails.Content;
            // The tray tooltip text is capped at 63 characters: 100 characters of content become
            // the first 63, while 40 characters stay whole.
            _notifyIcon.Text = _notificationDetails.Content?.Length > 63 ? _notificationDetails.Content.Substring(0, 63) : _notificationDetails.Content;

            // iconPath is read as a relative resource URI, and the stream is disposed once the
            // Icon has been built from it.
            using (var iconStream = System.Windows.Application.GetResourceStream(new Uri(iconPath, UriKind.Relative)).Stream)
                _notifyIcon.Icon = new System.Drawing.Icon(iconStream);

            _notifyIcon.BalloonTipClicked += NotifyIcon_Click;
            _notifyIcon.Click += NotifyIcon_Click;
            _notifyIcon.DoubleClick += NotifyIcon_Click;

            _notifyIcon.Visible = true;
            _notifyIcon.ShowBalloonTip(DisplayTimeoutMs, _notificationDetails.Title, _notificationDetails.Content, ToolTipIcon.Info);
        }

        async void NotifyIcon_Click(object sender, EventArgs e)
        {
            // Hides the tray icon first, then hands the action URL and the current user's login
            // state to the inherited ExecuteAction.
            Hide();

            await ExecuteAction(_notificationDetails.ActionUrl, BrivoVia.Instance.CurrentUser.IsLogged);
        }

        internal override void Hide()
        {
            _notifyIcon.Visible = false;
        }
    }
}
