/*
 * Shows the main window as a widget in the bottom-right corner of the work area and hides it when
 * it loses focus. ConfigureWidget subscribes Activate to the widget's RequestShow event and sets
 * the widget as the window's data context. When a GaldeTix window is open, Activate brings that
 * window forward and leaves the widget hidden. Activate calls that come within the threshold after
 * the widget was hidden are ignored.
 */
using System;
using System.Linq;
using System.Windows;
using MiraLor;
using SynchronizerApp.Windows;

namespace SynchronizerApp.DialogServices
{
    public class WidgetWindowService
    {
        /// <summary>
        /// Example: hidden at 12:00:00.000, an Activate at 12:00:00.150 is 150 ms later, so it
        /// returns without showing.
        /// </summary>
        private const int NotifyIconDisplayThresholdMs = 200;

        private readonly Application application;
        private IWidgetAware? widgetAware;

        /// <summary>
        /// Starts at DateTime.MinValue, so the first Activate is never blocked.
        /// </summary>
        private DateTime widgetDeactivationTime;

        public WidgetWindowService(Application application)
        {
            this.application = application;
        }

        public void Activate()
        {
            if ((DateTime.Now - widgetDeactivationTime).TotalMilliseconds < NotifyIconDisplayThresholdMs)
            {
                return;
            }

            EnsureWidgetCinfigured();

            // The last open GaldeTix window takes priority over the widget.
            var window = application.Windows.OfType<GaldeTix>().LastOrDefault();
            if (window != null)
            {
                var wrapper = new WindowWrapper(window);
                wrapper.BringWindowToFront();
                return;
            }

            var desktopWorkingArea = SystemParameters.WorkArea;
            double padding = 8;

            // Places the window 8 px inside the bottom-right of the work area; for example, a
            // right edge of 1920 and a width of 360 give Left 1552. Top is clamped at 0, Left is
            // not.
            application.MainWindow.Left = desktopWorkingArea.Right - application.MainWindow.Width - padding;
            application.MainWindow.Top = Math.Max(0, desktopWorkingArea.Bottom - application.MainWindow.Height - padding);

            if (AppConfiguration.AutomationTestModeEnabled)
            {
                application.MainWindow.ShowInTaskbar = true;
            }

            // Topmost keeps the widget above other windows, and DialogService therefore skips it
            // when choosing a message-box parent.
            application.MainWindow.Topmost = true;
            application.MainWindow.Show();
            application.MainWindow.Activate();
            widgetAware?.OnShown();
        }

        public void ConfigureWidget(IWidgetAware widgetAware)
        {
            // A null argument throws ArgumentException with the parameter name as its message.
            this.widgetAware = widgetAware ?? throw new ArgumentException(nameof(widgetAware));
            // Subscribes on every call, so configuring the same object twice adds Activate twice.
            this.widgetAware.RequestShow += Activate;
            EnsureWidgetCinfigured();
            // Set here because EnsureWidgetCinfigured sets DataContext only when it creates the
            // window.
            application.MainWindow.DataContext = this.widgetAware;
        }

        private void EnsureWidgetCinfigured()
        {
            // Handlers are attached only when this method creates the window.
            if (application.MainWindow == null)
            {
                application.MainWindow = new MainWindow
                {
                    DataContext = widgetAware,
                };

                application.MainWindow.Deactivated += MainWindow_Deactivated;
                application.MainWindow.Closed += MainWindowOnClosed;
            }
        }

        private void MainWindow_Deactivated(object? sender, EventArgs e)
        {
            // In automation test mode the widget stays visible when focus moves away.
            if (!AppConfiguration.AutomationTestModeEnabled)
            {
                // Recorded before hiding so Activate can apply the threshold.
                widgetDeactivationTime = DateTime.Now;

                application.MainWindow?.Hide();
                widgetAware?.OnHidden();
            }
        }

        private void MainWindowOnClosed(object? sender, EventArgs e)
        {
            // Detaches both handlers when the window closes.
            if (sender is MainWindow mainWindow)
            {
                mainWindow.Deactivated -= MainWindow_Deactivated;
                mainWindow.Closed -= MainWindowOnClosed;
            }
        }
    }
}
