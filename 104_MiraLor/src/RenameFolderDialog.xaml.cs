/*
 * Builds this dialog window from its markup on construction.
 */
namespace MiraLor {

    public partial class RenameFolderDialog : QuareFen.Framework.Wpf.DialogService.IDialogWindow {

        public RenameFolderDialog() {
            // Later calls do nothing, because _contentLoaded is already true.
            InitializeComponent();
        }
    }
}
