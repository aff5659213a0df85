/*
 * Shows the welcome-to-calendar popup modally above a translucent black overlay that covers the
 * main window while the popup is open. Errors are logged and the popup is closed. However the
 * popup ends, the overlay is closed and the main window is activated again.
 */
using System.Windows;
using System.Windows.Media;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.App.Windows.Services;

public class WelcomeToCalendarPopupWindowService : IWelcomeToCalendarPopupWindowService
{
    private readonly Window mainWindow;
    private readonly ILogger logger;

    public WelcomeToCalendarPopupWindowService(IWindowsManager windowManager,
        ILogger logger)
    {
        // Captured once at construction, so a main window replaced later is not picked up.
        mainWindow = windowManager.MainWindow;
        this.logger = logger;
    }

    public void ShowDialog()
    {
        WelcomeToCalendarPopupWindow view = null;
        Window overlay = null;
        try
        {
            view = new WelcomeToCalendarPopupWindow(mainWindow);
            // Borderless black window at 0.4 opacity, sized to the main window and centred on it
            // as owner, so it dims the main window behind the popup.
            overlay = new Window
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
            overlay.Show();
            view.ShowDialog();
        }
        catch (System.Exception e)
        {
            logger.LogError(e);
            view?.Close();
        }
        finally
        {
            // Runs after both success and failure, so the overlay never outlives the popup.
            overlay?.Close();
            mainWindow.Activate();
        }
    }
}
