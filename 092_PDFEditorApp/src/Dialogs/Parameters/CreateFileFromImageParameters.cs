/*
 * Holds the inputs for building a document from images: the source file paths and horizontal and
 * vertical resolution values, all fixed at construction.
 */
using System.Collections.Generic;
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.Dialogs.Parameters
{
    public class CreateFileFromImageParameters : IDialogParameters
    {
        public CreateFileFromImageParameters(IEnumerable<string> sourceFiles, double horizontalDpi, double verticalDpi, bool isFromScanner = false)
        {
            // The sequence is kept as given, not copied, so a lazily evaluated source runs only
            // when SourceFiles is iterated.
            this.SourceFiles = sourceFiles;
            HorizontalDpi = horizontalDpi;
            VerticalDpi = verticalDpi;
        }

        public IEnumerable<string> SourceFiles { get; }

        public double HorizontalDpi { get; }

        public double VerticalDpi { get; }
    }
}
