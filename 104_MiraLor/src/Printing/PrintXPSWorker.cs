using System;
using System.IO;
using System.Printing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.TagManager.Providers.Printing;

namespace MiraLor.Printing
{
    /// <summary>
    /// Sends a document, already written to an XPS file, to a print queue: each page gets the
    /// ticket of its own size and orientation from the print view model, progress is reported as
    /// the share of pages written, and the view model is told when the job is complete. The native
    /// engine's writer for PrintMode.QuareFen (MsXpsDocumentWriter) is not in the build, so every
    /// mode prints through the WPF writer.
    /// </summary>
    public class PrintXPSWorker
    {
        private readonly FileMenuPrintViewModel printViewModel;
        private readonly ILogger logger;
        private readonly IPrintingRegistryProvider printingRegistryProvider;

        public PrintXPSWorker(FileMenuPrintViewModel printViewModel, ILogger logger, IPrintingRegistryProvider printingRegistryProvider)
        {
            this.printViewModel = printViewModel;
            this.logger = logger;
            this.printingRegistryProvider = printingRegistryProvider;
        }

        /// <summary>
        /// Completes when the writer has written every page, faults when it fails and is canceled
        /// when the job is canceled. The XPS file is closed in every case.
        /// </summary>
        public Task PrintViaXpsDocumentWriter(string xpsFileName, PrintQueue printQueue, PrintTicket ticket, IProgress<float> progressFrom0To1 = null, string printJobTitle = null)
        {
            if (printingRegistryProvider.TryReadPrintMode(out PrintMode printMode) && printMode != PrintMode.Microsoft)
                logger.LogInfo($"Print mode {printMode} is set; printing through the WPF writer.");

            if (!string.IsNullOrEmpty(printJobTitle))
                printQueue.CurrentJobSettings.Description = printJobTitle;

            XpsDocument xpsDocument = new XpsDocument(xpsFileName, FileAccess.Read);
            FixedDocumentSequence sequence = xpsDocument.GetFixedDocumentSequence();
            DocumentPaginator paginator = sequence.DocumentPaginator;
            int pageCount = paginator.PageCount;

            TaskCompletionSource<bool> printed = new TaskCompletionSource<bool>();
            IXpsDocumentWriter writer = new MicrosoftXpsDocumentWriter(PrintQueue.CreateXpsDocumentWriter(printQueue));

            writer.WritingPrintTicketRequired += (sender, e) =>
            {
                if (e.CurrentPrintTicketLevel == PrintTicketLevel.FixedPagePrintTicket
                    && paginator.GetPage(e.Sequence - 1).Visual is FixedPage fixedPage)
                {
                    e.CurrentPrintTicket = printViewModel.CreatePrintTicketForPage(fixedPage, printViewModel.GetPageIndexBySequence(e.Sequence));
                }
            };
            writer.WritingProgressChanged += (sender, e) =>
            {
                if (pageCount > 0)
                    progressFrom0To1?.Report(Math.Min(1f, (float)e.Number / pageCount));
            };
            writer.WritingCompleted += (sender, e) =>
            {
                if (e.Error != null)
                {
                    logger.LogError($"Printing '{xpsFileName}' failed: {e.Error}");
                    printed.TrySetException(e.Error);
                }
                else if (e.Cancelled)
                {
                    printed.TrySetCanceled();
                }
                else
                {
                    printViewModel.PrintCompleted();
                    printed.TrySetResult(true);
                }
            };
            writer.WritingCancelled += (sender, e) => printed.TrySetCanceled();

            XpsDocumentWriterData data = new XpsDocumentWriterData
            {
                FileName = xpsFileName,
                FixedDocumentSequence = sequence,
                PrintPagesTask = printed,
                DocPrint = xpsDocument,
                PrintQueue = printQueue,
                PrintTicket = ticket,
            };

            try
            {
                writer.WriteAsync(data, CancellationToken.None);
            }
            catch (Exception)
            {
                xpsDocument.Close();
                throw;
            }

            return CloseWhenWritten(printed.Task, xpsDocument);
        }

        private static async Task CloseWhenWritten(Task printing, XpsDocument xpsDocument)
        {
            try
            {
                await printing;
            }
            finally
            {
                xpsDocument.Close();
            }
        }
    }
}
