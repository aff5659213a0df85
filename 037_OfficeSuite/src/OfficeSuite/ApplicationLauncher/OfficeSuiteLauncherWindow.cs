using System.Windows;
using OfficeSuite.ApplicationLauncher.Controls;

namespace OfficeSuite.ApplicationLauncher
{
    /// <summary>
    /// The app picker: shows the launcher's main page, which binds to the window's data context.
    /// </summary>
    public class OfficeSuiteLauncherWindow : Window
    {
        public OfficeSuiteLauncherWindow()
        {
            Title = "OfficeSuite";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new LauncherMainPage();
        }
    }
}
