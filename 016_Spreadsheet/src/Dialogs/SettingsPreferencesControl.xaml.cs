/*
 * Code-behind for a preferences user control; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for SettingsPreferencesControl.xaml
    /// </summary>
    public partial class SettingsPreferencesControl : UserControl
    {
        public SettingsPreferencesControl()
        {
            InitializeComponent();
        }
    }
}
