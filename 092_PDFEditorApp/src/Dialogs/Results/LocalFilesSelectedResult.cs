/*
 * Result holding the paths of the chosen local files.
 */
using System.Collections.Generic;
using System.Linq;

using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.Dialogs.Results
{
    public class LocalFilesSelectedResult : IDialogResult
    {
        public LocalFilesSelectedResult(string[] files)
        {
            // ToList copies the array, so later changes to the caller's array do not reach Files.
            // A null array throws.
            this.Files = files.ToList();
        }

        public List<string> Files { get; }
    }
}
