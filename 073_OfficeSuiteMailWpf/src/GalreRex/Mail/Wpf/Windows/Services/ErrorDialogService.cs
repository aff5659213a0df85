/*
 * Shows a localized error message box over the application's main window. ShowDialog first brings
 * the main window forward on the dispatcher. A second dispatcher call then reads the main window
 * again and shows a GaldeTixDialog with an OK button and an error icon, translating both keys. If
 * there is no main window at that point, nothing is shown.
 */
using System.Windows;
using System.Threading.Tasks;
using GalreRex.Organizer.Common.Interfaces;
using GalreRex.Organizer.Wpf.Core;
using GalreRex.Framework.Wpf.Prism;
using System;
using GalreRex.Organizer.Wpf;
using MiraLor.Localization;

namespace GalreRex.Mail.Wpf.Windows.Services
{
    public class ErrorDialogService : IErrorDialogService
    {

        private IDispatcher dispatcher;
        private ILocalization localization;
        /// <summary>
        /// Lazy, so the windows manager is resolved only on the first ShowDialog, not when the
        /// service is built.
        /// </summary>
        private Lazy<IWindowsManager> windowsManager;


        public ErrorDialogService(IDispatcher dispatcher, Lazy<IWindowsManager> windowsManager, ILocalization localization)
        {
            this.dispatcher = dispatcher;
            this.windowsManager = windowsManager;
            this.localization = localization;
        }


        public async Task ShowDialog(string errorTitleKey, string errorMessageKey)
        {
            var mainWindow = windowsManager.Value.MainWindow;
            await dispatcher.InvokeAsync(() => ActivateAndFocusWindow(mainWindow));

            await dispatcher.InvokeAsync(() =>
            {
                // Read again inside the dispatcher call so the dialog uses the main window as it
                // is at that moment.
                mainWindow = windowsManager.Value.MainWindow;
                GaldeTixDialog galdeTixDialog = new GaldeTixDialog();

                if (mainWindow != null)
                {
                    galdeTixDialog.Show(mainWindow,
                        localization.Localize(errorMessageKey),
                        localization.Localize(errorTitleKey),
                        GalreRex.Framework.Wpf.Prism.MessageBoxButton.OK,
                        GalreRex.Framework.Wpf.Prism.MessageBoxImage.Error);
                }
            });
        }

        private void ActivateAndFocusWindow(Window window)
        {

            if (window != null)
            {
                window.Activate();
                // Setting Topmost on and then off raises the window above other windows without
                // leaving it pinned on top.
                window.Topmost = true;
                window.Topmost = false;

                // A minimized main window is restored so the dialog it owns can be seen.
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }
            }
        }
    }
}
