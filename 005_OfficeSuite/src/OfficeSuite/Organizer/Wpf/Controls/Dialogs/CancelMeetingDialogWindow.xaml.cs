using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.Wpf.Controls.Dialogs
{
    public partial class CancelMeetingDialogWindow : MessageBoxDialog2Base
    {
        public CancelMeetingDialogWindow()
        {
            // Loads the markup; without it the dialog has no XAML-defined content.
            InitializeComponent();
        }
    }
}
