/*
 * Code-behind for the email registration window; it only loads the XAML and is marked as
 * IDialogWindow for the dialog service.
 */
using QuareFen.Framework.Wpf.DialogService;
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard
{
    public partial class EmailRegistrationDialog : TileWindow, IDialogWindow
    {
        #region Constructors

        public EmailRegistrationDialog() => InitializeComponent();

        #endregion
    }
}
