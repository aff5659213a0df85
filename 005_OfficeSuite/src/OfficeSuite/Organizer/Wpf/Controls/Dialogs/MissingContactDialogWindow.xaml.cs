using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.Wpf.Controls.Dialogs
{
    public partial class MissingContactDialogWindow : MessageBoxDialog2Base
    {
        public MissingContactDialogWindow()
        {
            // Applies the markup declared for this dialog before first use.
            InitializeComponent();
        }
    }
}
