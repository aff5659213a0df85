/*
 * Imports every page of another PDF file into the open document at the position chosen through
 * InsertPagesViewModel. StartAsync runs the import on a background task that reports Progress and
 * can be cancelled. A continuation on the caller's synchronization context then either commits the
 * importer or rolls the document back. Ok only validates the target page before marking the
 * operation finished.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MiraLor;
using OfficeSuite.Localization;
using PDF;
using PDF.Controls;
using PDFCommon;
using PDFCommon.ViewModels;

namespace PDFApp.ViewModels
{
    public class InsertFilePagesViewModel : InsertPagesViewModel
    {
        private string filePath;

        /// <exception cref="ArgumentNullException">PdfDocumentViewModel is null</exception>
        public InsertFilePagesViewModel(PdfDocumentViewModel model, string filePath)
            : base(model)
        {
            this.filePath = filePath;
        }

        /// <summary>
        /// Path.GetFileName can throw for a malformed path, so in that case the whole stored string
        /// is shown instead.
        /// </summary>
        public string FileName
        {
            get
            {
                try
                {
                    return Path.GetFileName(filePath);
                }
                catch
                {
                    return filePath;
                }
            }
        }

        public override Task StartAsync()
        {
            return ImportPages();
        }

        protected override void Ok()
        {
            if (!IsPageValid())
            {
                return;
            }

            base.Ok();
        }

        private async Task ImportPages()
        {
            Text = LocalizersRegistry.Localize("ImportingPagesMessage");
            Title = EldaNix.ApplicationName;
            // The token source from CreateNewCancellationToken drives cancellation for both the
            // open and the page loop.
            var cts = CreateNewCancellationToken();
            await ImportPagesCore(cts);
        }

        private Task ImportPagesCore(CancellationTokenSource tokenSource)
        {
            return
                Task.Factory.StartNew(() =>
                    {
                        // Blocking on Result inside the worker thread turns an open failure into a
                        // fault of this task, which the continuation then handles.
                        var importedDoc = Document.OpenAsync(filePath, DocumentEnvironment.CreateEnvironment(PDFApplication.Environment, Path.GetTempPath(), false), tokenSource.Token).Result;
                        CancellationToken token = tokenSource.Token;
                        var importer = new PageImporter(_model.Document.Document, importedDoc);
                        int position = GetNewPagesPosition();
                        int currentPage = 0;

                        // Pages are taken from last to first while the target position stays
                        // fixed, so pages inserted earlier end up after pages inserted later.
                        for (int i = importedDoc.PageCount - 1; i >= 0; i--)
                        {
                            token.ThrowIfCancellationRequested();
                            importer.ImportPage(position, i, false, token);
                            currentPage++;
                            // Integer percentage: with 3 pages, Progress goes 33, 66, 100. A
                            // document with no pages never enters the loop, so there is no
                            // division by zero.
                            Progress = 100 * currentPage / importedDoc.PageCount;
                        }

                        return importer;
                    }, tokenSource.Token)
                    .ContinueWith(t =>
                    {
                        // A cancelled or failed import is undone with RestoreLastStableState. Only
                        // a task that ran to completion commits its imported pages.
                        if (t.IsCanceled || t.IsFaulted)
                        {
                            _model.Document.Document.RestoreLastStableState();
                        }
                        else
                        {
                            t.Result.Commit();
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
