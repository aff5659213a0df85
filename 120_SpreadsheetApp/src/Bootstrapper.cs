using System;
using System.Runtime.InteropServices;
using System.Windows;
using OfficeSuite.Bootstrapper;
using SpreadsheetApp.DIConfig;

namespace SpreadsheetApp
{
    /// <summary>
    /// Starts the spreadsheet: registers its services, creates the workbook view models' manager and shows the main window.
    /// </summary>
    class Bootstrapper : BootstrapperBase
    {
        private const string NativeBootstrapperLibraryName = "OfficeSuite.Sheets.Bootstrapper.dll";

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "ShowSplashScreen")]
        public static extern int ShowSplashScreenNative();

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "HideSplashScreen")]
        public static extern int HideSplashScreenNative();

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "IsAnotherProcessInstanceRunning", CharSet = CharSet.Unicode)]
        private static extern bool IsAnotherProcessInstanceRunningNative(string str, out IntPtr mutexHandle);

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "CloseMutex")]
        public static extern void CloseMutexNative(IntPtr mutexHandle);

        protected override string ProcessMutexName => "OfficeSuite_Sheets_ProcessMutex";

        internal MainViewModelsManager ViewModelsManager { get; private set; }

        protected override void RunApp()
        {
            var app = new Application();
            DependencyConfig.Setup();
            ViewModelsManager = new MainViewModelsManager();
            var window = new ExcelWindow { DataContext = new ExcelWindowViewModel() };
            window.Loaded += (sender, e) => OnLoadingCompleted();
            app.Run(window);
        }

        protected override int ShowSplashScreen()
        {
            return ShowSplashScreenNative();
        }

        protected override int HideSplashScreen()
        {
            return HideSplashScreenNative();
        }

        protected override bool IsAnotherProcessInstanceRunning(string str, out IntPtr mutexHandle)
        {
            return IsAnotherProcessInstanceRunningNative(str, out mutexHandle);
        }

        protected override void CloseMutex(IntPtr mutexHandle)
        {
            CloseMutexNative(mutexHandle);
        }
    }
}
