using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The font page of a format dialog: it edits the Font of the format it is given, which the dialog's caller reads
    /// back when the dialog is confirmed.
    /// </summary>
    public class FontControlViewModel
    {
        public FontControlViewModel(Format format)
        {
            Format = format;
        }

        public Format Format { get; }
    }
}
