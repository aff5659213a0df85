using QuareFen.Framework.Wpf.DialogService;

namespace PDFCommon.Dialogs
{
    /// <summary>
    /// The PDF translate dialog: the source and target languages of its TranslateFileViewModel, the
    /// error of a failed translation, Translate and Cancel.
    /// </summary>
    public partial class TranslateDialog : MiraLor.TileWindow, IDialogWindow
    {
        public TranslateDialog()
        {
            InitializeComponent();
        }
    }
}
