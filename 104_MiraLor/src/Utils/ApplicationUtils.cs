using System;
using QuareFen.Windows;

namespace MiraLor.Utils
{
    /// <summary>
    /// Window and process helpers of the suite's applications.
    /// </summary>
    public static class ApplicationUtils
    {
        public static bool IsIconic(IntPtr windowHandle)
        {
            return WindowsUtils.IsIconic(windowHandle);
        }

        public static bool BringWindowToFront(System.Diagnostics.Process process) => WindowsUtils.BringMainWindowToFront(process);

        public static string GetApplicationVersion() => QuareFen.Utils.ApplicationVersion.GetApplicationVersion();

        public static Version GetCurrentApplicationVersion() => QuareFen.Utils.ApplicationVersion.GetCurrentApplicationVersion();

        /// <summary>The path of the running program's executable (its folder holds the program's resources).</summary>
        public static string GetExePath() => System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;

        /// <summary>The build number, the third part of the application's version (1234 of 5.2.1234.0).</summary>
        public static string GetBuildNumber() => GetCurrentApplicationVersion().Build.ToString();

        /// <summary>
        /// True when the process of that id is running and is another instance of this program.
        /// </summary>
        public static bool IsCurrentAppProcess(int processId)
        {
            using var current = System.Diagnostics.Process.GetCurrentProcess();
            return RunningProcess.IsRunning(processId, current.ProcessName);
        }

        /// <summary>
        /// The running process of that id when it runs under this program's process name; the caller disposes it.
        /// </summary>
        public static bool FindProcessWithCurrentProcessName(int processId, out System.Diagnostics.Process process)
        {
            using var current = System.Diagnostics.Process.GetCurrentProcess();
            process = RunningProcess.Find(processId, current.ProcessName);
            return process != null;
        }

        /// <summary>True while a XAML designer, not the program, hosts the code.</summary>
        public static bool IsDesignTime() => System.ComponentModel.DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject());
    }
}
