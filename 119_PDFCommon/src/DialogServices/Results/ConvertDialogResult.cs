/*
 * Outcome of a conversion: the path of the converted file and optional cloud save details.
 * ShowConvertDialog returns it through the conversion task.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;

namespace PDFCommon.DialogServices.Results
{
    public class ConvertDialogResult : IDialogResult
    {
        public ConvertDialogResult(string convertedFilePath, SaveAsCloudFileParameters cloudParameters = null)
        {
            this.ConvertedFilePath = convertedFilePath;
            this.CloudParameters = cloudParameters;
        }

        public string ConvertedFilePath { get; }
        public SaveAsCloudFileParameters CloudParameters { get; }
    }
}
