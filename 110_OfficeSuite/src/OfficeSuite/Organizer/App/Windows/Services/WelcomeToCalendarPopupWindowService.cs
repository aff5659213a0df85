/*
 * Shows the welcome popup modally over a semi-transparent black overlay window sized to the main
 * window. If showing fails, the exception is logged and the popup is closed. In every case the
 * finally block removes the overlay and reactivates the main window.
 */
using System;
using System.Windows;
using System.Windows.Media;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.App.Windows.Services
{
    public class WelcomeToCalendarPopupWindowService : IWelcomeToCalendarPopupWindowService
    {
        private readonly Window mainWindow;
        private readonly ILogger logger;

        public WelcomeToCalendarPopupWindowService(
            IWindowsManager windowManager, ILogger logger)
        {
            // The main window is captured once here, so it must already exist when this service is
            // constructed.
            this.mainWindow = windowManager.MainWindow;
            this.logger = logger;
        }

        public void ShowDialog()
        {
            WelcomeToCalendarPopupWindow popupWindow = null;
            Window background = null;

            try
            {
                popupWindow = new WelcomeToCalendarPopupWindow(mainWindow);

                // The overlay is black at 40% opacity and matches the main window's rendered size,
                // centred on it. WPF requires WindowStyle.None when AllowsTransparency is true.
                background = new Window()
                {
                    Background = Brushes.Black,
                    Opacity = 0.4,
                    ShowInTaskbar = false,
                    AllowsTransparency = true,
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    Width = mainWindow.ActualWidth,
                    Height = mainWindow.ActualHeight,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = mainWindow
                };
                // Shown non-modally so the overlay stays up while the popup's modal ShowDialog
                // blocks below.
                background.Show();

                popupWindow.ShowDialog();
            }

            catch (Exception e)
            {
                logger.LogException(e);
                // The popup is null here if its constructor threw.
                popupWindow?.Close();
            }

            finally
            {
                // Runs after the popup closes or fails, so the overlay never outlives the popup.
                background?.Close();
                mainWindow.Activate();
            }
        }
    }
}
