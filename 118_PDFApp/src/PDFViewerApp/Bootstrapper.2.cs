/*
 * Starts the PDF viewer through the shared bootstrapper base. Splash screen display and the
 * single-instance mutex check and release are forwarded to a native library through P/Invoke.
 * RunApp creates the WPF App, loads its XAML and forwards its LoadingCompleted event to the base
 * OnLoadingCompleted before entering the message loop.
 */
using System;
using System.Runtime.InteropServices;

namespace PDFViewerApp
{
    using OfficeSuite.Bootstrapper;
    using System;
    using System.Runtime.InteropServices;

    class Bootstrapper : BootstrapperBase
    {
        private const string NativeBootstrapperLibraryName = "OfficeSuite.PDF.Bootstrapper.dll";

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "ShowSplashScreen")]
        public static extern int ShowSplashScreenNative();

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "HideSplashScreen")]
        public static extern int HideSplashScreenNative();

        /// <summary>
        /// CharSet.Unicode marshals str as a UTF-16 string, and the mutex handle comes back through
        /// the out parameter so it can later be passed to CloseMutex.
        /// </summary>
        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "IsAnotherProcessInstanceRunning", CharSet = CharSet.Unicode)]
        private static extern bool IsAnotherProcessInstanceRunningNative(string str, out IntPtr mutexHandle);

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "CloseMutex")]
        public static extern void CloseMutexNative(IntPtr mutexHandle);

        /// <summary>
        /// The mutex name that this subclass supplies to the base class.
        /// </summary>
        protected override string ProcessMutexName => "OfficeSuite_PDF_ProcessMutex";

        protected override void RunApp()
        {
            var app = new App();
            app.InitializeComponent();
            // Subscribes before Run, because Run blocks until the application exits, so a handler
            // attached afterwards would miss the event.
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

        private void App_LoadingCompleted(object sender, EventArgs e)
        {
            OnLoadingCompleted();
        }
    }
}
