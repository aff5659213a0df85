/*
 * Builds this dialog window from its markup on construction.
 */
namespace MiraLor {

    public partial class RenameFileDialog : QuareFen.Framework.Wpf.DialogService.IDialogWindow {

        public RenameFileDialog() {
            // Loads the markup through Application.LoadComponent, guarded by _contentLoaded.
            InitializeComponent();
        }
    }
}
