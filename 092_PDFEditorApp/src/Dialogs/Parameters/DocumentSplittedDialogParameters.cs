/*
 * Extends the exported-document parameters with analytics data for the split-document flow and a
 * file name. The path, cloud flag and module go straight to the base constructor.
 */
using AnalyticsUtils = MiraLor.Utils.Analytics;

namespace PDFEditorApp.Dialogs.Parameters;

internal class DocumentSplittedDialogParameters : DocumentExportedDialogParameters
{
    /// <summary>
    /// The base class stores the shared fields, so this constructor assigns only the two extra
    /// ones.
    /// </summary>
    public DocumentSplittedDialogParameters(
        AnalyticsUtils.SplitDocumentUserFlowData userFlowData,
        string filePath,
        string fileName,
        bool savedInCloud,
        QuareFen.Modules.Modules? module = null)
        : base(filePath, savedInCloud, module)
    {
        this.UserFlowData = userFlowData;
        this.FileName = fileName;
    }

    public AnalyticsUtils.SplitDocumentUserFlowData UserFlowData { get; }

    public string FileName { get; }
}
