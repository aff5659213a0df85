/*
 * Result of choosing a page size: a success flag plus a width and height. Width and height default
 * to 0 and, unlike the flag, can be changed after construction.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.Dialogs.Results
{
    public class SelectPageSizeResult : IDialogResult
    {
        public SelectPageSizeResult(bool isSuccessful, double width = 0.0, double height = 0.0)
        {
            this.IsSuccessful = isSuccessful;
            Width = width;
            Height = height;
        }

        public bool IsSuccessful { get; }

        public double Height { get; set; }

        public double Width { get; set; }
    }
}
