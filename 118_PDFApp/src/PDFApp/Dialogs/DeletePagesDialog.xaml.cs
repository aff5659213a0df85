using MiraLor;

namespace PDFApp.Dialogs
{
    /// <summary>
    /// Interaction logic for DeletePagesDialog.xaml
    /// </summary>
    public partial class DeletePagesDialog : ValidatedDialogWindowBase
    {
        /// <summary>
        /// Only loads the XAML layout.
        /// </summary>
        public DeletePagesDialog()
        {
            InitializeComponent();
        }
    }
}
