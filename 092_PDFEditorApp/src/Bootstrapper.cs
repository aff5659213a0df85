using System;
using System.Runtime.InteropServices;
using OfficeSuite.Bootstrapper;

namespace PDFEditorApp
{
    /// <summary>
    /// The editor's start, in the form of the viewer's: the PDF programs' native splash screen and
    /// single-instance mutex, then the editor's App, which registers its services and shows its main window.
    /// </summary>
    class Bootstrapper : BootstrapperBase
    {
        private const string NativeBootstrapperLibraryName = "OfficeSuite.PDF.Bootstrapper.dll";

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "ShowSplashScreen")]
        public static extern int ShowSplashScreenNative();

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "HideSplashScreen")]
        public static extern int HideSplashScreenNative();

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "IsAnotherProcessInstanceRunning", CharSet = CharSet.Unicode)]
        private static extern bool IsAnotherProcessInstanceRunningNative(string str, out IntPtr mutexHandle);

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "CloseMutex")]
        public static extern void CloseMutexNative(IntPtr mutexHandle);

        protected override string ProcessMutexName => "OfficeSuite_PDFEditor_ProcessMutex";

        protected override void RunApp()
        {
            var app = new App();
            app.InitializeComponent();
            app.LoadingCompleted += (sender, e) => OnLoadingCompleted();
            app.Run();
        }

        protected override int ShowSplashScreen() => ShowSplashScreenNative();

        protected override int HideSplashScreen() => HideSplashScreenNative();

        protected override bool IsAnotherProcessInstanceRunning(string str, out IntPtr mutexHandle) =>
            IsAnotherProcessInstanceRunningNative(str, out mutexHandle);

        protected override void CloseMutex(IntPtr mutexHandle) => CloseMutexNative(mutexHandle);
    }
}
