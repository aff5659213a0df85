using System;
using System.Runtime.InteropServices;
using OfficeSuite.Bootstrapper;

namespace SpreadsheetApp
{
    /// <summary>
    /// Starts the spreadsheet: creates the workbook view models' manager and runs its App, which registers the services
    /// and shows the main window on its window view model.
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
            ViewModelsManager = new MainViewModelsManager();
            var app = new App(ViewModelsManager);
            app.LoadingCompleted += (sender, e) => OnLoadingCompleted();
            app.Run();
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
