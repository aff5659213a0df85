/*
 * Carries the inputs of a document split run: the analytics flow data, the page ranges to extract,
 * the source document view model, the output folder and file name, and the cloud save parameters.
 * Every property is fixed at construction except DoNotOverwriteFiles, which also has a public
 * setter.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.Utils.Analytics;
using PDFCommon;
using System.Collections.Generic;
using System.Windows.Controls;

namespace PDFEditorApp.Dialogs.Parameters
{
    internal class SplitDocumentProgressParameters : IDialogParameters
    {
        public SplitDocumentProgressParameters(
            SplitDocumentUserFlowData userFlowData,
            IEnumerable<PageRange> pageRanges, 
            PdfDocumentViewModel pdfDocumentViewModel, 
            string outputFolder, 
            string fileName,
            SaveAsCloudFileParameters cloudFileParameters,
            bool doNotOverwriteFiles)
        {
            UserFlowData = userFlowData;
            PageRanges = pageRanges;
            PdfDocumentViewModel = pdfDocumentViewModel;
            OutputFolder = outputFolder;
            FileName = fileName;
            CloudFileParameters = cloudFileParameters;
            DoNotOverwriteFiles = doNotOverwriteFiles;
        }

        public SplitDocumentUserFlowData UserFlowData { get; }
        public IEnumerable<PageRange> PageRanges { get; }
        public PdfDocumentViewModel PdfDocumentViewModel { get; }
        public string OutputFolder { get; }
        public string FileName { get; }
        public SaveAsCloudFileParameters CloudFileParameters { get; }
        /// <summary>
        /// The only mutable value: any code holding this object can change the overwrite choice
        /// after it is created.
        /// </summary>
        public bool DoNotOverwriteFiles
        {
            get;
            set;
        }
    }
}
