/*
 * Code-behind for the survey finish control; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace OfficeSuite.ApplicationLauncher.Controls
{
    public partial class LauncherSurveyFinishPage : UserControl
    {
        public LauncherSurveyFinishPage()
        {
            InitializeComponent();
        }
    }
}
