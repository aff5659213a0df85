/*
 * Builds this dialog window from its markup when it is constructed.
 */
namespace MiraLor {

    public partial class FileVersionsWindow : QuareFen.Framework.Wpf.DialogService.IDialogWindow {

        public FileVersionsWindow() {
            // The markup loads only once, and any later call returns early.
            InitializeComponent();
        }
    }
}
