using MiraLor;

namespace PDFViewerApp.Dialogs.PDFEditorIntroduction
{
    /// <summary>
    /// Interaction logic for PDFEditorDialog.xaml
    /// </summary>
    public partial class PDFEditorDialog : TileWindow
    {
        public PDFEditorDialog()
        {
            InitializeComponent();
        }
    }
}
