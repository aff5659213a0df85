/*
 * Converts a plain-text file into a PDF in the background while a cancellable progress dialog is
 * open. OnDialogOpened starts Convert, which runs ConvertFromTxt on a worker task and then closes
 * the dialog with either the temporary PDF path or null. ConvertFromTxt takes the text one word at
 * a time from GetNextWord, which refills the shared buffer queue from the reader one line at a
 * time. Each word is appended to a word-wrapped text block, and when the block grows past the
 * printable height the word moves to a newly inserted page. CancelCommand and the conversion loop
 * share one CancellationTokenSource.
 */
using QuareFen.Framework.Wpf.DialogService;
using PDFCommon;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using System.Windows.Threading;
using PDFCommon.DialogServices.Results;
using PDFEditorApp.Dialogs.Parameters;
using MiraLor;
using static MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels.SaveAsCloudFileParameters;
using MiraLor.Utils.FilesConversion;

namespace PDFEditorApp.ViewModels
{
    public class ConvertFromTxtDialogViewModel : DialogAware
    {
        /// <summary>
        /// Page size in points; 612 by 792 is US Letter at 72 points per inch.
        /// </summary>
        private const double DefaultPageWidth = 612;
        private const double DefaultPageHeight = 792;
        /// <summary>
        /// Margins: text starts 18 from the left edge and wraps at 612 - 2*18 = 576, and a page
        /// holds at most 792 - 2*36 = 720 of text height.
        /// </summary>
        private const double HorizontalPadding = 18;
        private const double VerticalPadding = 36;

        private readonly ILogger logger;
        private ConverterState state;
        /// <summary>
        /// Created once per view model, so after Cancel the token stays cancelled.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// Words of the current source line that have not been handed out yet, shared by
        /// GetNextWord and AllTextRead; null until the first line is read.
        /// </summary>
        private System.Collections.Generic.Queue<string> buffer;

        public ICommand CancelCommand { get; }

        public ConvertFromTxtDialogViewModel(ILogger logger)
        {
            this.logger = logger;
            cts = new CancellationTokenSource();
            CancelCommand = new DelegateCommand(Cancel);
        }

        private void Cancel(object obj)
        {
            cts.Cancel();
        }

        public override void OnDialogOpened(IDialogParameters dialogParameters)
        {
            if (dialogParameters is ConvertFromTxtDialogParameters param)
            {
                // The dialog opens at once and Convert closes it when it finishes; any other
                // parameter type starts nothing and leaves the dialog open.
                Convert(param).Forget(logger);
            }
        }

        public string StateDescription
        {
            get { return OfficeSuite.Localization.LocalizersRegistry.Localize("PDFExporConvertingDocument"); }
        }

        public ConverterState State
        {
            get
            {
                return state;
            }
            // Raising StateDescription as well refreshes bindings to it whenever State changes.
            protected set
            {
                SetProperty(ref state, value, nameof(State));
                RaisePropertyChanged(nameof(StateDescription));
            }
        }

        /// <summary>
        /// Every path ends in RaiseRequestClose: a null result for cancellation, a null path or any
        /// error (reported through HandleError first), and otherwise a ConvertDialogResult carrying
        /// the temp PDF path. A cancel that arrives after the file is saved still closes with null,
        /// so the caller gets no path.
        /// </summary>
        private async Task Convert(ConvertFromTxtDialogParameters parameters)
        {
            try
            {
                Path.GetExtension(parameters.TargetFilePath).TrimStart('.');
                string exportedFilePath = await ConvertFromTxt(parameters, cts.Token);

                await Dispatcher.CurrentDispatcher.InvokeAsync(() =>
                {
                    if (cts.IsCancellationRequested || exportedFilePath == null)
                    {
                        RaiseRequestClose(null);
                    }
                    else
                    {
                        RaiseRequestClose(new ConvertDialogResult(exportedFilePath, null));
                    }
                });
            }
            catch (OperationCanceledException)
            {
                await Dispatcher.CurrentDispatcher.InvokeAsync(() => RaiseRequestClose(null));
            }
            catch (Exception ex)
            {
                await Dispatcher.CurrentDispatcher.InvokeAsync(() =>
                {
                    PDFApplication.HandleError(ex, false);
                    RaiseRequestClose(null);
                });
            }
        }

        /// <summary>
        /// Runs on the thread pool. The PDF goes to a GUID-named file in the temp path, while the
        /// document environment uses a separate GUID-named temp folder that is removed on both
        /// success and failure. Any exception, cancellation included, closes the document, deletes
        /// that folder and is rethrown to Convert.
        /// </summary>
        private Task<string> ConvertFromTxt(ConvertFromTxtDialogParameters parameters, CancellationToken ct)
        {
            return Task.Run(() =>
            {
                string tempFolder = Path.GetTempPath();
                string tempFilePath = tempFolder + Guid.NewGuid().ToString() + ".pdf";
                DirectoryInfo tempFolderInfo = Directory.CreateDirectory(tempFolder + Guid.NewGuid().ToString());
                PDF.Document dstDoc = PDF.Document.Create(PDF.DocumentEnvironment.CreateTempEnvironment(PDF.DocumentEnvironment.CreateEnvironment(PDFApplication.Environment, tempFolderInfo.FullName)));
                try
                {
                    // double.Parse reads the size string from the settings dialog; text that does
                    // not parse throws here and ends up in the error branch of Convert.
                    PDF.RichTextStyle textStyle = new PDF.RichTextStyle() { FontFamily = parameters.FontName, FontSize = double.Parse(parameters.FontSize), Color = new PDF.Rgb(0, 0, 0), TextAlign = PDF.TextAlign.Left };
                    PDF.Rect pageSize = new PDF.Rect(DefaultPageWidth, DefaultPageHeight);
                    PDF.Page tempPage = InsertPage(dstDoc, pageSize); ;
                    PDF.VariableTextBlock textBlock;
                    PDF.PageLayout layout;

                    InsertLayoutAndTextBlock(tempPage, textStyle, out layout, out textBlock);

                    using (FileStream stream = File.OpenRead(parameters.SourceFilePath))
                    {
                        using (StreamReader reader = new StreamReader(stream, parameters.Encoding.GetEncoding()))
                        {
                            // GetNextWord returns null only when the buffer is empty and the
                            // stream has ended, which is exactly this loop's exit condition, so it
                            // never returns null inside the loop.
                            while (!AllTextRead(reader))
                            {
                                // Checked once per word, so a cancel is noticed before the next
                                // append.
                                ct.ThrowIfCancellationRequested();

                                string nextWord = GetNextWord(reader);
                                // Appends at the end of the block; with word wrap on, BoundingBox
                                // height covers all the text on the page so far.
                                textBlock.Replace(textBlock.ContentLength, 0, nextWord);

                                // Example: with 720 usable height, the word that pushes the block
                                // past 720 is taken back off this page.
                                if (textBlock.BoundingBox.Height > DefaultPageHeight - 2 * VerticalPadding)
                                {
                                    // Removes exactly the characters just appended, counted back
                                    // from the end.
                                    textBlock.Replace(textBlock.ContentLength - nextWord.Length, nextWord.Length, string.Empty);

                                    // The finished page's layout is saved with no foreground
                                    // element before moving on; the same two calls after the loop
                                    // close the last page.
                                    layout.SetForegroundElement(null);
                                    layout.SaveChanges();

                                    tempPage = InsertPage(dstDoc, pageSize);
                                    InsertLayoutAndTextBlock(tempPage, textStyle, out layout, out textBlock);

                                    // The word that overflowed becomes the first text on the new
                                    // page.
                                    textBlock.Replace(0, 0, nextWord);
                                }
                            }

                            layout.SetForegroundElement(null);
                            layout.SaveChanges();
                            // Keeps the last page object reachable until its layout has been
                            // saved.
                            GC.KeepAlive(tempPage);
                            // PushState follows the final layout save, as InsertPage does after
                            // each insert, before the document is written to the temp file.
                            dstDoc.PushState();
                            dstDoc.Save(tempFilePath, null);

                            dstDoc.Close(true);
                            // The temporary environment folder is removed here on success and in
                            // the catch below otherwise; the PDF itself stays in the temp path for
                            // the caller.
                            tempFolderInfo.Delete();

                            return tempFilePath;
                        }
                    }
                }
                catch
                {
                    dstDoc.Close(true);
                    tempFolderInfo.Delete(true);
                    throw;
                }
            }, ct);
        }

        /// <summary>
        /// Appends a page at index PageCount and opens it by the id of the now-last page, PageCount
        /// - 1; for an empty document both are 0.
        /// </summary>
        private static PDF.Page InsertPage(PDF.Document dstDoc, PDF.Rect pageSize)
        {
            dstDoc.InsertPage(dstDoc.PageCount, pageSize);
            dstDoc.PushState();
            PDF.ObjectId id = dstDoc.GetPageId(dstDoc.PageCount - 1);
            return PDF.Page.Open(dstDoc, id);
        }

        private static void InsertLayoutAndTextBlock(PDF.Page page, PDF.RichTextStyle textStyle, out PDF.PageLayout layout, out PDF.VariableTextBlock textBlock)
        {
            layout = page.GetLayout(true);
            // Puts the block one font size below the top margin: with size 10 the origin is x =
            // 18, y = 792 - 36 - 10 = 746, and the paragraph wraps at 576.
            textBlock = layout.InsertTextBlock(new PDF.Point(HorizontalPadding, DefaultPageHeight - VerticalPadding - textStyle.FontSize), textStyle);
            textBlock.SetParagraphWidth(DefaultPageWidth - 2 * HorizontalPadding);
            layout.SetForegroundElement(textBlock);
            textBlock.WordWrap = true;
        }

        /// <summary>
        /// Hands out one token per call from the buffer and reads a new line only when the buffer
        /// is empty. Each token gets a trailing space unless it is the last in the queue, and a
        /// "\n" token is queued after every line except the last. Example: the lines "ab cd" and
        /// "ef" yield "ab ", "cd ", "\n", then "ef". An empty line splits into one empty string and
        /// yields " " and then "\n".
        /// </summary>
        private string GetNextWord(StreamReader reader)
        {
            string nextWord;

            if (buffer?.Count > 0)
            {
                nextWord = buffer.Dequeue();
                if (buffer.Count > 0)
                {
                    nextWord += " ";
                }
                return nextWord;
            }

            // Null is returned here only when AllTextRead would already report true.
            if (reader.EndOfStream)
            {
                return null;
            }

            string line = reader.ReadLine();

            buffer = new System.Collections.Generic.Queue<string>(line.Split(' '));
            if (!reader.EndOfStream)
            {
                buffer.Enqueue("\n");
            }

            nextWord = buffer.Dequeue();
            if (buffer.Count > 0)
            {
                nextWord += " ";
            }

            return nextWord;
        }

        private bool AllTextRead(StreamReader reader)
        {
            // Finishes only when the stream is exhausted and no buffered words remain, so the last
            // line's words are still handed out after EndOfStream turns true.
            return reader.EndOfStream && (buffer == null || buffer.Count == 0);
        }
    }
}
