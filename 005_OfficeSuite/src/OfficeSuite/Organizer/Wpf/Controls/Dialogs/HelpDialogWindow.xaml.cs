using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.Wpf.Controls.Dialogs
{
    public partial class HelpDialogWindow : MessageBoxDialog2Base
    {
        public HelpDialogWindow()
        {
            // Loads the XAML part; skipping it leaves the window empty.
            InitializeComponent();
        }
    }
}
