/*
 * Builds this dialog window from its markup on construction.
 */
namespace MiraLor {

    public partial class NewFolderDialog : QuareFen.Framework.Wpf.DialogService.IDialogWindow {

        public NewFolderDialog() {
            // Without this call, no content defined in the markup is loaded.
            InitializeComponent();
        }
    }
}
