/*
 * Starts the organizer desktop app through a BootstrapperBase subclass that supplies splash-screen
 * and instance-check operations from a native library through P/Invoke, then creates and runs the
 * WPF App. Before the app runs, OnBeforeApplicationRun decides whether this process may start. If
 * another instance is found, this process sends its command-line arguments to that instance over a
 * pipe client and does not start. OnExit releases the extra named mutex this process takes.
 */
using OfficeSuite.Organizer.Rpc.CommandService;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using MiraLor;
using QuareFen.Diagnostics;
using OfficeSuite.Bootstrapper;
using OfficeSuite.Organizer.Rpc;
using OfficeSuite.Organizer.Common;
using QuareFen.Ipc;

namespace OfficeSuite.Organizer.App.Executable
{
    class Bootstrapper : BootstrapperBase
    {
        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "ShowSplashScreen")]
        public static extern int ShowSplashScreenNative();

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "HideSplashScreen")]
        public static extern int HideSplashScreenNative();

        /// <summary>
        /// CharSet.Unicode marshals the name as UTF-16, and the native handle comes back through
        /// the out parameter for a later CloseMutexNative call.
        /// </summary>
        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "IsAnotherProcessInstanceRunning", CharSet = CharSet.Unicode)]
        static extern bool IsAnotherProcessInstanceRunningNative(string str, out IntPtr mutexHandle);

        [DllImport(NativeBootstrapperLibraryName, EntryPoint = "CloseMutex")]
        public static extern void CloseMutexNative(IntPtr mutexHandle);

        const string NativeBootstrapperLibraryName = "OfficeSuite.Organizer.Bootstrapper.dll";

        string[] args;

        Mutex legacyMutex;

        public Bootstrapper(string[] args)
        {
            this.args = args;
            AppDomain.CurrentDomain.AssemblyLoad += CurrentDomain_AssemblyLoad;
        }

        private void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
        }

        protected override string ProcessMutexName => "OfficeSuite_Mail_ProcessMutex";

        protected override void RunApp()
        {
            var app = new App();
            app.InitializeComponent();

            // Subscribe before Run, because Run blocks until the app shuts down.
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

        void App_LoadingCompleted(object sender, EventArgs e)
        {
            AppStartupInfo.RecordCheckpoint("Application Loading Completed");
            OnLoadingCompleted();
        }

        protected override bool OnBeforeApplicationRun(bool isAnotherProcessInstanceRunning)
        {
            AppStartupInfo.RecordCheckpoint("Before Application Run");

            var canRunApp = true;

            if (isAnotherProcessInstanceRunning)
            {
                canRunApp = false;

                // Each argument goes into one CommandMessage in its original order, and an empty
                // argument list still sends an empty message.
                var command = new CommandMessage();
                foreach (var arg in args)
                {
                    command.Items.Add(arg);
                }
                using (var commandClient = new CommandServiceClient(new UserPipeNameProvider()))
                {
                    // Wait blocks on the async calls, so a failed connect or send throws an
                    // AggregateException out of this method.
                    commandClient.ConnectAsync(default).Wait();
                    commandClient.SendCommandAsync(command).Wait();
                }
            }

            if (canRunApp)
            {
                // A second, named mutex check: if "OfficeSuite.Mail" already exists, mutexIsNew is
                // false and the app does not run, even though the earlier check found no other
                // instance; the field keeps the mutex until OnExit.
                legacyMutex = new Mutex(false, "OfficeSuite.Mail", out bool mutexIsNew);
                canRunApp = mutexIsNew;
            }

            return canRunApp;
        }

        protected override void OnExit()
        {
            base.OnExit();
            // This is null when the other-instance branch skipped creating the mutex.
            legacyMutex?.Dispose();
        }
    }
}
