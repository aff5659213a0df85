/*
 * Builds this user control from its markup when it is constructed.
 */
namespace MiraLor {

    public partial class FileRevisionsErrorControl {

        public FileRevisionsErrorControl() {
            // Loading also stores this control in outerControl.
            InitializeComponent();
        }
    }
}
