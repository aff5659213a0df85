/*
 * Runs OCR behind a progress dialog. It first downloads any language data the caller lists, then
 * recognises text on the chosen pages of the active document. The download, the recognition, the
 * Cancel command and closing the dialog all share one CancellationTokenSource, so any of them
 * stops the work in progress. The dialog closes itself with an EmptyDialogResult on success and
 * with null after cancellation or an error.
 */
using MiraLor;
using QuareFen.Framework.Wpf.DialogService;
using PDF;
using PDFCommon.DialogServices.Parameters;
using PDFCommon.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFCommon.ViewModels
{
    public class OCRPerformViewModel : DialogAware
    {
        /// <summary>
        /// Created once per instance and never replaced, so after a cancel the token stays
        /// cancelled for this view model.
        /// </summary>
        private CancellationTokenSource cts;

        private bool isDownloading;

        private int downloadProgress;

        private int currentPage;
        private int pagesCount;

        public OCRPerformViewModel()
        {
            CancelCommand = new DelegateCommand(Cancel);
            cts = new CancellationTokenSource();
        }

        public ICommand CancelCommand { get; }

        public bool IsDownloading
        {
            get => isDownloading;
            set => SetProperty(ref isDownloading, value);
        }

        public int DownloadProgress
        {
            get => downloadProgress;
            set => SetProperty(ref downloadProgress, value);
        }

        public int CurrentPage
        {
            get => currentPage;
            set => SetProperty(ref currentPage, value);
        }

        public int PagesCount => pagesCount;

        private void Cancel(object obj)
        {
            cts.Cancel();
        }

        /// <summary>
        /// This is async void, so the dialog service does not observe exceptions that escape it.
        /// Each failing path here closes the dialog itself.
        /// </summary>
        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            OCRPerformDialogParameters reference = (OCRPerformDialogParameters)parameters;
            pagesCount = reference.NumberOfPages;
            CurrentPage = 0;

            if (reference.LanguagesToDownload.Any())
            {
                IsDownloading = true;
                var tessDataLoader = new TesseractDataLoader();
                // Progress<T> runs the callback on the context captured here. The value is scaled
                // as a fraction, so 0.426 shows as 43.
                var progress = new Progress<float>((float x) =>
                {
                    DownloadProgress = (int)Math.Round(x * 100);
                });
                try
                {
                    await tessDataLoader.DownloadLanguages(reference.LanguagesToDownload, progress, cts.Token);
                }
                catch (OperationCanceledException)
                {
                    // Do nothing
                }
                catch (Exception e)
                {
                    PDFApplication.HandleError(e, true);
                    RaiseRequestClose(null);
                    return;
                }
            }

            // A cancelled download is swallowed above, so this check stops the run before OCR
            // starts.
            if (cts.IsCancellationRequested)
            {
                RaiseRequestClose(null);
                return;
            }
            IsDownloading = false;

            var progress2 = new Progress<float>((float x) =>
            {
                // Recognition progress is shown as pages, so 0.5 of 10 pages shows page 5.
                CurrentPage = (int)Math.Round(x * PagesCount);
            });

            
            try
            {
                List<ObjectId> list = new List<ObjectId>();
                Ranges range = reference.Options.Range;
             
                PDF.Controls.Collections.PagesCollection pages = PDFApplication.ActivePdfDocumentViewModel.Document.Pages;

                // Every page is tested against the chosen range, and the ids of matching pages are
                // collected in document order.
                for (int i = 0; i < pages.Count; i++)
                {
                    switch (range)
                    {
                        case Ranges.All:
                            list.Add(pages[i].Id);
                            break;
                        case Ranges.Selection:
                            {
                                // The selection is read again for each page. The break adds a page
                                // only once, even if several selected ranges cover it.
                                List<PageRange> ranges = PDFApplication.MainWindow.GetRanges();
                                foreach (PageRange range2 in ranges)
                                {
                                    if (i >= range2.PageFrom && i <= range2.PageTo)
                                    {
                                        list.Add(pages[i].Id);
                                        break;
                                    }
                                }

                                break;
                            }
                        case Ranges.Custom:
                            // StartPage and EndPage are the zero-based indices from the options
                            // dialog, compared inclusively with i.
                            if (i >= reference.Options.StartPage && i <= reference.Options.EndPage)
                                list.Add(pages[i].Id);
                            break;
                    }
                }

                await PDFApplication.ActivePdfDocumentViewModel.Document.RecognizeTextAsync(reference.Options.SelectedLanguages, list, progress2, cts.Token);
            }
            catch (OperationCanceledException)
            {
                RaiseRequestClose(null);
                return;
            }
            catch (Exception e)
            {
                PDFApplication.HandleError(e, true);
                RaiseRequestClose(null);
                return;
            }
            RaiseRequestClose(new EmptyDialogResult());
        }

        public override void OnDialogClosed()
        {
            base.OnDialogClosed();
            // Closing the dialog cancels any download or recognition still running.
            cts.Cancel();
        }
    }
}
