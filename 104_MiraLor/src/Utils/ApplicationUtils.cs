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

        public static string GetApplicationVersion() => QuareFen.Utils.ApplicationVersion.GetApplicationVersion();

        public static Version GetCurrentApplicationVersion() => QuareFen.Utils.ApplicationVersion.GetCurrentApplicationVersion();

        /// <summary>True while a XAML designer, not the program, hosts the code.</summary>
        public static bool IsDesignTime() => System.ComponentModel.DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject());
    }
}
