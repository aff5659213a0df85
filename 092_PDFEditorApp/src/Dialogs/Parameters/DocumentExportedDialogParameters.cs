/*
 * Holds the inputs for the document-exported dialog: the output path, whether it was saved to the
 * cloud and an optional module. The module stays null when omitted.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.Dialogs.Parameters;

internal class DocumentExportedDialogParameters : IDialogParameters
{
    public DocumentExportedDialogParameters(string filePath, bool savedInCloud, QuareFen.Modules.Modules? module = null)
    {
        this.FilePath = filePath;
        this.Module = module;
        this.SavedInCloud = savedInCloud;
    }

    public string FilePath { get; }

    public QuareFen.Modules.Modules? Module { get; }

    public bool SavedInCloud { get; }
}
