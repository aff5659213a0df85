using System;
using System.Windows;

namespace SpreadsheetApp
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Set before the bootstrapper runs, so it is in place before any WPF control exists.
            AppContext.SetSwitch("Switch.System.Windows.Controls.ItemsControlDoesNotSupportAutomation", true);

            Bootstrapper bootstrapper = new Bootstrapper();
            bootstrapper.Run();

        }
    }
}
