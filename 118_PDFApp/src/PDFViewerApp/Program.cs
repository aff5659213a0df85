/*
 * Process entry point on an STA thread, as WPF requires; it sets the compatibility switch first,
 * so the switch is already set when anything started by Bootstrapper.Run reads it.
 */
using System;
using MiraLor;
using OfficeSuite.Localization;

namespace PDFViewerApp;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        // http://support.microsoft.com/kb/3164056
        // https://learn.microsoft.com/en-us/dotnet/desktop/wpf/migration/retargeting-a-wpf-project-from-net-framework-to-net-5
        AppContext.SetSwitch("Switch.System.Windows.Controls.ItemsControlDoesNotSupportAutomation", isEnabled: true);

        new Bootstrapper().Run();
    }
}
