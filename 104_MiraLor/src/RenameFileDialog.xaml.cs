namespace MiraLor {

    public partial class RenameFileDialog {

        /// <summary>
        /// Must run before any XAML-defined content is used; the layout exists only after this
        /// call.
        /// </summary>
        public RenameFileDialog() {
            InitializeComponent();
        }
    }
}
