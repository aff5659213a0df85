using MiraLor.Dialogs.ViewModels.ConvertPdf;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// The format that a PDF is converted to (the options dialog takes Excel) and the
    /// premium feature that its Apply runs as.
    /// </summary>
    public class SelectConvertOptionsDialogParameters : IDialogParameters
    {
        public SelectConvertOptionsDialogParameters(ConvertExportFormat exportFormat, string featureId)
        {
            ExportFormat = exportFormat;
            FeatureId = featureId;
        }

        public ConvertExportFormat ExportFormat { get; }

        public string FeatureId { get; }
    }
}
