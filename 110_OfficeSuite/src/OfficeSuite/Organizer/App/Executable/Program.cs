/*
 * Entry point: sets an AppContext compatibility switch, then passes the command-line arguments to
 * Bootstrapper and runs it.
 */
using System;

namespace OfficeSuite.Organizer.App.Executable
{
    internal static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            System.AppContext.SetSwitch("Switch.System.Windows.Controls.ItemsControlDoesNotSupportAutomation", true);

            var bootstrapper = new Bootstrapper(args);
            bootstrapper.Run();
        }
    }
}
