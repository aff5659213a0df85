#define USE_NATIVE_BOOTSTRAPPER

using System;
using System.Security;
using System.Windows;
using PDF;
using PDFViewerApp.Window;
using OfficeSuite.Bootstrapper;

namespace PDFViewerApp
{
    class Bootstrapper : BootstrapperBase
    {
        #region Native bootstrapper functions
#if USE_NATIVE_BOOTSTRAPPER
        private const string NativeBootstrapperLibraryName = "OfficeSuite.PDF.Bootstrapper.dll";

        [System.Runtime.InteropServices.DllImport(NativeBootstrapperLibraryName, EntryPoint = "ShowSplashScreen")]
        public static extern int ShowSplashScreenNative();

        [System.Runtime.InteropServices.DllImport(NativeBootstrapperLibraryName, EntryPoint = "HideSplashScreen")]
        public static extern int HideSplashScreenNative();

        [System.Runtime.InteropServices.DllImport(NativeBootstrapperLibraryName, EntryPoint = "IsAnotherProcessInstanceRunning", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern bool IsAnotherProcessInstanceRunningNative(string str, out IntPtr mutexHandle);

        [System.Runtime.InteropServices.DllImport(NativeBootstrapperLibraryName, EntryPoint = "CloseMutex")]
        public static extern void CloseMutexNative(IntPtr mutexHandle);
#endif
        #endregion

        #region BootstrapperBase members

        protected override string ProcessMutexName => "OfficeSuite_PDF_ProcessMutex";

        protected override void RunApp()
        {
            var app = new App();
            app.InitializeComponent();

            app.LoadingCompleted += App_LoadingCompleted;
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

        #endregion

        #region Methods
        private void App_LoadingCompleted(object sender, EventArgs e)
        {
            OnLoadingCompleted();
        }
        #endregion
    }
}
