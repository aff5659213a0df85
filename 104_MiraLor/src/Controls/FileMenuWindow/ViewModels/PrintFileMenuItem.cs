/*
 * Backs the file menu's Print page, offered only while the Print command can run on the main
 * window. The print view model comes from a factory on first activation and is reused after that.
 * Each activation initialises it and, if the page is still active when that finishes, starts
 * watching the current user's printer-ports registry key so the printer list refreshes when the
 * key changes. Leaving the page, or the whole menu, clears the active flag, notifies the view
 * model and stops the watcher. A finished print closes the file menu.
 */
using System;
using System.Windows.Input;
using QuareFen.Logging;
using Microsoft.Win32;
using QuareFen.Wpf;
using NativeWrappers;
using MiraLor.AppMode;
using MiraLor.Utils.Analytics;
namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    public class PrintFileMenuItem : FileMenuItem
    {
        #region Fields

        protected readonly IFileMenu fileMenu;
        private readonly INavigationAnalyticsTracker navigationAnalyticsTracker;
        private readonly Func<FileMenuPrintViewModel> fileMenuPrintFactory;
        private FileMenuPrintViewModel _fileMenuPrintViewModel;
        private RegistryMonitor _printersMonitor;
        /// <summary>
        /// Cleared on deactivation so that an Init still running when the page is left does not
        /// start the registry watcher afterwards.
        /// </summary>
        private bool _isPageActive;
        #endregion

        #region Const

        private const string PrintAutomationId = "PrintItem";
        private const string PrintTitleResourceKey = "miStartFileMenuPrint";

        const string RegKeyPrinterPorts = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\PrinterPorts";

        #endregion

        public PrintFileMenuItem(IFileMenu fileMenu, IApplicationModeViewModel applicationMode, INavigationAnalyticsTracker navigationAnalyticsTracker, Func<FileMenuPrintViewModel> fileMenuPrintFactory) :
            base("Print", PrintAutomationId, PrintTitleResourceKey)
        {
            // The watcher is created here but only started after a successful activation.
            _printersMonitor = new RegistryMonitor(RegistryHive.CurrentUser, RegKeyPrinterPorts);
            _printersMonitor.RegChanged += Monitor_RegChanged;
            this.fileMenu = fileMenu;
            this.navigationAnalyticsTracker = navigationAnalyticsTracker;
            this.fileMenuPrintFactory = fileMenuPrintFactory;
            this.ApplicationMode = applicationMode;
        }

        public override bool IsAllowed
        {
            get { return ApplicationCommands.Print.CanExecute(null, EldaNix.Current.MainWindow); }
        }

        public FileMenuPrintViewModel FileMenuPrintVM
        {
            get => this._fileMenuPrintViewModel;
            set => SetProperty(ref this._fileMenuPrintViewModel, value);
        }

        public IApplicationModeViewModel ApplicationMode { get; }

        public override void FileMenuDeactivated()
        {
            _isPageActive = false;
            FileMenuPrintVM?.OnDeactivated();

            _printersMonitor.Stop();
        }

        protected override void OnDeactivate()
        {
            _isPageActive = false;
            FileMenuPrintVM?.OnDeactivated();

            _printersMonitor.Stop();
        }

        protected override async void OnActivate()
        {
            _isPageActive = true;
            navigationAnalyticsTracker.SetPageViewTab("FileMenu", "Print", "Print");
            if (FileMenuPrintVM == null)
            {
                // Subscribed once when the view model is created, so repeat activations do not add
                // the Printed handler again.
                FileMenuPrintVM = fileMenuPrintFactory();
                FileMenuPrintVM.Printed += PrintVM_Printed;
            }

            // An activation that arrives while Init is still running returns early, leaving the
            // running call to start the watcher.
            if (FileMenuPrintVM.IsLoading)
            {
                return;
            }

            await FileMenuPrintVM.Init();
            if (_isPageActive && !_printersMonitor.IsMonitoring)
            {
                _printersMonitor.Start();
            }
        }

        private void Monitor_RegChanged(object sender, EventArgs e)
        {
            // The registry event is passed synchronously to the UI thread before the printer list
            // is refreshed; nothing happens if the view model has not been created yet.
            EldaNix.Current.Dispatcher.Invoke(() => FileMenuPrintVM?.RefreshPrinters());
        }

        private void PrintVM_Printed(object sender, EventArgs e)
        {
            Log.WriteRelease("Print", "Closing print menu after print.");
            fileMenu.Close();
        }
    }
}
