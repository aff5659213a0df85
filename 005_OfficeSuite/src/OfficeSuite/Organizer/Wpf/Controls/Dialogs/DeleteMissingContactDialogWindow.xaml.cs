using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.Wpf.Controls.Dialogs
{
    public partial class DeleteMissingContactDialogWindow : MessageBoxDialog2Base
    {
        public DeleteMissingContactDialogWindow()
        {
            // Required so the base dialog picks up this window's markup.
            InitializeComponent();
        }
    }
}
