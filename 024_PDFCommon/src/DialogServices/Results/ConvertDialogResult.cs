/*
 * Result of a conversion: the path of the converted file and optional cloud save parameters, which
 * are null by default.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.DialogServices;
using MiraLor.Utils;

namespace PDFCommon.DialogServices.Results
{
    public class ConvertDialogResult : IDialogResult
    {
        public ConvertDialogResult(string convertedFilePath, SaveAsCloudFileParameters cloudParameters = null)
        {
            ConvertedFilePath = convertedFilePath;
            CloudParameters = cloudParameters;
        }

        public string ConvertedFilePath { get; }
        public SaveAsCloudFileParameters CloudParameters { get; }
    }
}
