using System.Windows.Input;
using QuareFen.Wpf.Dialogs;

namespace PDFCommon.Dialogs.Parameters
{
    /// <summary>
    /// What PdfDialogService.ShowNoCancelMessageBox shows: a message box with one button, which runs
    /// ButtonCommand as it closes the box.
    /// </summary>
    public class NoCancelMessageBoxParameters
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public MessageBoxImage Image { get; set; }

        public string ButtonText { get; set; }

        public ICommand ButtonCommand { get; set; }
    }
}
