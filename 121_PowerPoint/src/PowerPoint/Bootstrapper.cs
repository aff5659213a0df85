using System;
using System.Runtime.InteropServices;
using OfficeSuite.Bootstrapper;

namespace PowerPoint
{
    /// <summary>
    /// Starts the presentations program: runs its App, which registers its services, shows the main window on its window
    /// view model and runs the command that the program's arguments name (with none, a new blank presentation opens).
    /// </summary>
    class Bootstrapper : BootstrapperBase
    {
        private const string NativeBootstrapperLibraryName = "OfficeSuite.Slides.Bootstrapper.dll";

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "ShowSplashScreen")]
        public static extern int ShowSplashScreenNative();

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "HideSplashScreen")]
        public static extern int HideSplashScreenNative();

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "IsAnotherProcessInstanceRunning", CharSet = CharSet.Unicode)]
        private static extern bool IsAnotherProcessInstanceRunningNative(string str, out IntPtr mutexHandle);

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "CloseMutex")]
        public static extern void CloseMutexNative(IntPtr mutexHandle);

        protected override string ProcessMutexName => "OfficeSuite_Slides_ProcessMutex";

        protected override void RunApp()
        {
            var app = new App();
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
