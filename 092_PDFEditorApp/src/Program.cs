/*
 * Entry point on an STA thread: sets an automation compatibility switch, then runs the
 * bootstrapper.
 */
using System;

namespace PDFEditorApp
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            AppContext.SetSwitch("Switch.System.Windows.Controls.ItemsControlDoesNotSupportAutomation", isEnabled: true);
            new Bootstrapper().Run();
        }
    }
}
