/*
 * Code-behind for a message box dialog that only loads its XAML layout.
 */
using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.Wpf.Controls.Dialogs
{
    public partial class RetryDialogWindow : MessageBoxDialog2Base
    {
        public RetryDialogWindow()
        {
            InitializeComponent();
        }
    }
}
