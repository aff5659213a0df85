using System;
using System.Windows;

namespace MiraLor.Utils
{
    /// <summary>
    /// Tells the user which library is missing when the program stops on a
    /// <see cref="DllNotFoundException"/> (a damaged or partial install), instead of ending silently.
    /// </summary>
    public static class DllNotFoundReporter
    {
        private static bool installed;

        public static void Install()
        {
            if (installed)
                return;
            installed = true;
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                for (var exception = e.ExceptionObject as Exception; exception != null; exception = exception.InnerException)
                {
                    if (exception is DllNotFoundException)
                    {
                        MessageBox.Show(exception.Message, AppDomain.CurrentDomain.FriendlyName, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
            };
        }
    }
}
