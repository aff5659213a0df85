namespace MiraLor {

    public partial class RenameFolderDialog {

        /// <summary>
        /// Loads the layout once; a second InitializeComponent call does nothing since
        /// _contentLoaded is already true.
        /// </summary>
        public RenameFolderDialog() {
            InitializeComponent();
        }
    }
}
