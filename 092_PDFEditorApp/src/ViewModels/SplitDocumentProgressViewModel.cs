/*
 * Splits an open PDF into one file per page range while showing a progress dialog, then runs an
 * upload described by cloudFileParameters if one was given, closes itself and opens a result
 * dialog. OnDialogOpened copies the dialog parameters into fields and starts ProcessDocument
 * without awaiting it. ProcessDocument awaits SplitDocumentAsync, which runs on a thread-pool
 * task, then the upload, then the close. The token source, firstFilePath and the options read at
 * opening are shared between these steps; tokenSource is created in OnDialogOpened. Cancel signals
 * that token, which stops splitting between page imports and is also passed to the upload.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.ViewModels;
using OfficeSuite.Localization;
using OfficeSuite.BrivoVia.FileTransfer;
using PDF;
using PDFCommon;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Parameters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;


using ParameterService = PDFEditorApp.Dialogs.Parameters;

namespace PDFEditorApp.ViewModels
{
    public class SplitDocumentProgressViewModel : IndeterminateProgressViewModel
    {
        private readonly IHttpFileTransfer fileTransfer;
        private readonly ILogger logger;
        private SplitDocumentUserFlowData userFlowData;
        private IEnumerable<PageRange> ranges;
        private string outputFolder;
        private string fileName;
        private SaveAsCloudFileParameters cloudFileParameters;
        private PdfDocumentViewModel documentVM;

        /// <summary>
        /// Created on each opening. Its token is checked before each page import and is passed to
        /// Task.Factory.StartNew and to the upload.
        /// </summary>
        private CancellationTokenSource tokenSource;

        /// <summary>
        /// Path of the first written file, which the result dialog shows. It is set on the worker
        /// thread during splitting and read only after the split task has completed.
        /// </summary>
        private string firstFilePath;
        /// <summary>
        /// When true, an existing file is not replaced; " (1)" is appended to the name until the
        /// path is free.
        /// </summary>
        private bool doNotOverwriteFiles;

        public SplitDocumentProgressViewModel(IHttpFileTransfer fileTransfer, ILogger logger)
        {
            this.fileTransfer = fileTransfer;
            this.logger = logger;
        }
        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // Only SplitDocumentProgressParameters start work; with any other parameter type the
            // fields stay unset and nothing runs.
            if (parameters is ParameterService.SplitDocumentProgressParameters splitParameters)
            {
                userFlowData = splitParameters.UserFlowData;
                ranges = splitParameters.PageRanges;
                outputFolder = splitParameters.OutputFolder;
                fileName = splitParameters.FileName;
                cloudFileParameters = splitParameters.CloudFileParameters;
                documentVM = splitParameters.PdfDocumentViewModel;
                doNotOverwriteFiles = splitParameters.DoNotOverwriteFiles;

                tokenSource = new CancellationTokenSource();

                // Started without awaiting, so OnDialogOpened returns and the dialog can show
                // progress while the work runs; Forget receives the logger for the detached task.
                ProcessDocument(ranges).Forget(logger);
            }
        }
        protected override void Cancel()
        {
            // Signals the token before the base handling, so the worker stops at its next check
            // between pages.
            tokenSource.Cancel();
            base.Cancel();
        }

        /// <summary>
        /// The order matters: the upload starts only after every file is written, and this dialog
        /// closes before the result dialog opens. If splitting throws, including on cancellation,
        /// the await rethrows, and none of the upload, the close request or the result dialog runs
        /// here.
        /// </summary>
        private async Task ProcessDocument(IEnumerable<PageRange> ranges)
        {
            await SplitDocumentAsync(ranges);

            bool isUploadedToTelreZo = false;
            // Upload to TelreZo, only after splitting is completed
            if (cloudFileParameters != null)
            {
                isUploadedToTelreZo = await UploadToTelreZoAsync();
            }

            RaiseRequestClose(null);

            //Show document splitted dialog
            var dialogService = new PdfEditorDialogService();
            // Passes the first file path and the upload outcome to the result dialog; fileName is
            // the source name the output names were built from.
            dialogService.ShowDocumentSplittedDialog(
                new DocumentSplittedDialogParameters(
                    userFlowData, firstFilePath, fileName, isUploadedToTelreZo));
        }

        private Task SplitDocumentAsync(IEnumerable<PageRange> ranges)
        {
            Title = LocalizersRegistry.Localize("SplittingDialogTitle");

            // The body runs on the default scheduler, off the UI thread. Because the token is
            // passed here, a cancel that comes before the task starts keeps it from running at
            // all.
            return Task.Factory.StartNew(() =>
            {
                int fileIndex = 1;
                string convertTextTemplate = LocalizersRegistry.Localize("ConvertToImageProgress");
                string fileNameNoExtension = Path.GetFileNameWithoutExtension(fileName);

                foreach (PageRange range in ranges)
                {
                    // Fills the localized template with the 1-based file number and the range
                    // count, for example 2 and 3 for the second of three ranges. Count() is
                    // evaluated again on every pass.
                    Text = string.Format(convertTextTemplate, fileIndex, ranges.Count());

                    // Each output document gets its own environment, derived from the application
                    // environment and the output folder.
                    var environment = DocumentEnvironment.CreateEnvironment(PDFApplication.Environment, outputFolder);
                    environment = DocumentEnvironment.CreateTempEnvironment(environment);

                    using (Document document = Document.Create(environment))
                    {
                        using (PageImporter importer = new PageImporter(document, documentVM.Document.Document))
                        {
                            var pageNumbersFromRange = CustomRangeParser.GetPageNumbersFromPageRange(range);

                            // Pages are visited from last to first, and each is imported with 0 as
                            // the first argument. If that argument is the insert position, the
                            // pages stay in range order: for pages 3, 5 and 7, page 7 goes in
                            // first, then 5 before it, then 3 before that.
                            for (int i = pageNumbersFromRange.Count - 1; i >= 0; i--)
                            {
                                // Cancellation is checked only between pages. Each import itself
                                // runs with CancellationToken.None, so a page already being
                                // imported always finishes.
                                tokenSource.Token.ThrowIfCancellationRequested();

                                int pageNumber = pageNumbersFromRange[i];

                                importer.ImportPage(0, pageNumber, false, CancellationToken.None);
                            }

                            importer.Commit();
                        }

                        // The source's title, subject, producer and authors are copied onto every
                        // output file.
                        var docTitle = documentVM.Document.DocumentInfo.GetTitle();
                        var docSubject = documentVM.Document.DocumentInfo.GetSubject();
                        var docProducer = documentVM.Document.DocumentInfo.Producer;
                        var docAuthors = (IEnumerable<string>)null;
                        // Reading authors may throw; the split then continues and writes no
                        // authors.
                        try
                        {
                            docAuthors = documentVM.Document.DocumentInfo.Authors;
                        }
                        catch (Exception)
                        {
                        }
                        document.DocumentInfo.SetTitle(docTitle);
                        document.DocumentInfo.SetSubject(docSubject);
                        document.DocumentInfo.SetProducer(docProducer);
                        // Authors that are null, whether because the read failed or because there
                        // is no list, are written as an empty array.
                        document.DocumentInfo.SetAuthors(docAuthors ?? new string[0]);

                        // Each output name is the source name without its extension plus the
                        // 1-based file number; for example, splitting report.pdf into three gives
                        // report_1.pdf, report_2.pdf and report_3.pdf.
                        var outFileName = $"{fileNameNoExtension}_{fileIndex}.pdf";
                        if (fileIndex == 1)
                        {
                            // Records the planned path of the first file for the result dialog;
                            // updated below if the file is renamed.
                            firstFilePath = Path.Combine(outputFolder, outFileName);
                        }

                        var fullPath = Path.Combine(outputFolder, outFileName);

                        if (doNotOverwriteFiles)
                        {
                            // ChangeExtension with null strips ".pdf" before the suffix is added,
                            // so the name grows one step at a time: report_2.pdf, then report_2
                            // (1).pdf, then report_2 (1) (1).pdf.
                            while (File.Exists(fullPath))
                            {
                                fullPath = Path.ChangeExtension(fullPath, null) + " (1).pdf";
                            }

                            if (fileIndex == 1)
                            {
                                firstFilePath = fullPath;
                            }
                        }

                        // Without doNotOverwriteFiles, the planned path is used even if a file
                        // already exists there.
                        document.Save(fullPath, null);

                        fileIndex++;
                    }
                }
            }, tokenSource.Token, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Shows an uploading message and returns the bool result of FileSaver's upload. It shares
        /// the split's token, so Cancel also reaches the upload.
        /// </summary>
        private async Task<bool> UploadToTelreZoAsync()
        {
            Text = LocalizersRegistry.Localize("UploadingToTelreZo");

            var fileSaver = new FileSaver(PDFApplication.MainWindow, fileTransfer);
            return await fileSaver.TryUploadToTelreZo(cloudFileParameters, tokenSource.Token);
        }
    }
}
