using System;
using System.Runtime.InteropServices;
using System.Windows;
using CommonServiceLocator;
using MiraLor;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows.CommandLine;
using OfficeSuite.Bootstrapper;
using PowerPoint.CommandLine;
using PowerPoint.DIConfig;
using Prism.Events;

namespace PowerPoint
{
    /// <summary>
    /// Starts the presentations program: registers its services, shows the main window and runs the command that the
    /// program's arguments name through SlidesStartupCommandFactory (with none, a new blank presentation opens).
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

        private readonly string[] args;

        public Bootstrapper(string[] args)
        {
            this.args = args;
        }

        protected override string ProcessMutexName => "OfficeSuite_Slides_ProcessMutex";

        protected override void RunApp()
        {
            var app = new Application();
            DependencyConfig.Setup();
            var window = new MSWindow();
            var commands = new SlidesStartupCommandFactory(window, ServiceLocator.Current.GetInstance<IEventAggregator>());
            window.Loaded += async (sender, e) =>
            {
                OnLoadingCompleted();
                var arguments = new ArgumentsParser(ServiceLocator.Current.GetInstance<ILogger>()).Parse(args);
                await commands.Create(arguments).Execute();
            };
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
