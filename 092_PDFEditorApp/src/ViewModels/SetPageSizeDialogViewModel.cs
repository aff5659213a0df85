/*
 * Lets the user choose a new page size, from a paper preset or as a custom width and height, and
 * resizes the selected pages of the open PDF to it. Dimensions and offsets are stored in points
 * and shown in the current measure unit. Each edit rebuilds a preview media box for the selected
 * page through GetRectFromCurrentDimensions. The orientation, preset, custom-size and centering
 * options update one another through their setters, and some of them write fields directly where a
 * property setter's side effects are not wanted. On confirmation, the pages are resized one at a
 * time on the UI dispatcher behind a modal progress dialog, and the document then either records a
 * new state or rolls back.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using MiraLor.Utils;
using OfficeSuite.Localization;
using OfficeSuite.BrivoVia;
using PDF;
using PDFCommon;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.NewFile;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Rect = PDF.Rect;
using Point = PDF.Point;
using DelegateCommand = Prism.Commands.DelegateCommand;
using DispatcherPriority = System.Windows.Threading.DispatcherPriority;

namespace PDFEditorApp.ViewModels
{
    internal class SetPageSizeDialogViewModel : PagePreviewDialogViewModelBase
    {
        /// <summary>
        /// Holds only the progress line shown by the working dialog; it is updated on the
        /// dispatcher before each page is resized.
        /// </summary>
        private class ProgressViewModel : BindableBase
        {
            private string stateDescription;
            public string StateDescription
            {
                get => stateDescription;
                set => SetProperty(ref stateDescription, value);
            }
        }

        /// <summary>
        /// Lower bound, in points, for Width and Height; any entered value that converts to fewer
        /// points is stored as 20.
        /// </summary>
        private const int MinDimension = 20;
        /// <summary>
        /// The backing fields hold points in every measure unit; the public properties convert on
        /// each get and set.
        /// </summary>
        private double width;
        private double height;
        /// <summary>
        /// Offsets shift the new box away from a corner of the page's current media box, and the
        /// page rotation picks that corner in GetRectFromCurrentDimensions; they are not clamped
        /// and can be negative.
        /// </summary>
        private double xoffset;
        private double yoffset;
        /// <summary>
        /// Preview of the box the selected page would get; AdjustedPageSizeText and the centering
        /// offsets read it.
        /// </summary>
        private Rect currentMediaBoxRect;
        private bool isPortrait = true;
        private PaperSizeItem selectedPaper;
        private bool customSizeChecked;
        private bool centerContentChecked = true;
        private bool resizeContentChecked = true;


        public SetPageSizeDialogViewModel(ILogger logger) : base(logger)
        {
            SetPageSizeCommand = new DelegateCommand(SetPageSize);
            ResetCommand = new DelegateCommand(InitPageSizeFromCurrentPage);
        }

        public override void OnDialogOpened(IDialogParameters dialogParameters)
        {
            var p = (SetPageSizeDialogParameters)dialogParameters;

            // Sizes can only be read once a page is selected, so this one-shot handler waits for
            // the first SelectedPdfPage change, detaches itself and then loads dimensions and
            // paper from that page.
            void selectedPageChangedHandler(object o, PropertyChangedEventArgs b)
            {
                if (b.PropertyName == nameof(SelectedPdfPage))
                {
                    PropertyChanged -= selectedPageChangedHandler;
                    InitPageSizeFromCurrentPage();
                }
            }

            PropertyChanged += selectedPageChangedHandler;

            // Prefills the range text with the pages selected when the dialog opened.
            CustomRangeText = PageRangesToString(p.SelectedPages);
        }

        /// <summary>
        /// Only the original-size text is refreshed; the entered dimensions and offsets are kept
        /// when the selected page changes.
        /// </summary>
        protected override void OnSelectedPageChanged()
        {
            RaisePropertyChanged(nameof(OriginalPageSizeText));
        }

        /// <summary>
        /// Every displayed number is converted on read, so a unit switch only needs change
        /// notifications; the stored points stay the same.
        /// </summary>
        protected override void OnMeasureUnitChanged()
        {
            RaiseDimensionsAndOffsetsChanged();
            RaisePropertyChanged(nameof(AdjustedPageSizeText));
            RaisePropertyChanged(nameof(OriginalPageSizeText));
        }

        public Rect CurrentMediaBoxRect
        {
            get => currentMediaBoxRect;
            private set
            {
                // AdjustedPageSizeText is computed from this rect, so it is re-raised only when
                // the rect actually changes.
                if (SetProperty(ref currentMediaBoxRect, value))
                {
                    RaisePropertyChanged(nameof(AdjustedPageSizeText));
                }
            }
        }

        public string AdjustedPageSizeText
        {
            get
            {
                // For a page rotated 90 or 270 degrees the rect's sides are swapped, e.g. a 612 x
                // 792 box is reported as 792 x 612 before unit conversion.
                var (width, height) = currentMediaBoxRect.GetWidthAndHeight(SelectedPdfPage.Rotation);
                return string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("SetPageSizeDialogAdjustedPageSize"), $"{PointsToCurrentMeasureUnit(width):0.##} x {PointsToCurrentMeasureUnit(height):0.##} {MeasureUnit.Name}");
            }
        }

        public double Width
        {
            get => PointsToCurrentMeasureUnit(width);
            set
            {
                value = CurrentMeasureUnitToPoints(value);
                value = Math.Max(value, MinDimension);
                if (SetProperty(ref width, value))
                {
                    // Order matters: the preview rect is rebuilt with the new width before
                    // CenterOffsetX reads its width, and the orientation flag is updated last.
                    UpdateCurrentMediaBoxFromCurrentDimensions();
                    CenterOffsetX();
                    UpdateIsPortrait();
                }
            }
        }

        public double Height
        {
            get => PointsToCurrentMeasureUnit(height);
            set
            {
                value = CurrentMeasureUnitToPoints(value);
                value = Math.Max(value, MinDimension);
                if (SetProperty(ref height, value))
                {
                    UpdateCurrentMediaBoxFromCurrentDimensions();
                    CenterOffsetY();
                    UpdateIsPortrait();
                }
            }
        }

        public double Xoffset
        {
            get => PointsToCurrentMeasureUnit(xoffset);
            set
            {
                value = CurrentMeasureUnitToPoints(value);
                // Offsets only move the preview box; the next recentering can overwrite them,
                // which happens when a dimension, the orientation or a centering option changes.
                if (SetProperty(ref xoffset, value))
                {
                    UpdateCurrentMediaBoxFromCurrentDimensions();
                }
            }
        }

        public double Yoffset
        {
            get => PointsToCurrentMeasureUnit(yoffset);
            set
            {
                value = CurrentMeasureUnitToPoints(value);
                if (SetProperty(ref yoffset, value))
                {
                    UpdateCurrentMediaBoxFromCurrentDimensions();
                }
            }
        }

        /// <summary>
        /// PDF user space has 72 points per inch, so an xoffset of 36 points is returned as 0.5.
        /// </summary>
        public (double Width, double Height) GetOffsetsInInches()
        {
            return (xoffset / 72, yoffset / 72);
        }

        public ICommand ResetCommand { get; }
        public ICommand SetPageSizeCommand { get; }


        /// <summary>
        /// Nothing is resized when the custom ranges fail validation; an exception from ResizePages
        /// is logged and the dialog is not closed.
        /// </summary>
        private void SetPageSize()
        {
            bool areRangesValid = ValidateCustomRanges();

            if (areRangesValid)
            {
                try
                {
                    ResizePages();
                }
                catch (Exception e)
                {
                    logger.LogError(e);
                }
            }
        }

        private void ResizePages()
        {
            // The background loop sets errorIndex and reads cancelled, and this method reads and
            // sets them after the dialog returns.
            int? errorIndex = null;
            bool cancelled = false;

          var pvm = new ProgressViewModel { StateDescription = string.Format(LocalizersRegistry.Localize("SetPageSizeProgressFormat"), 1, PreviewPageCount) };

            var dialog = new WorkingDialog{
                Title = LocalizersRegistry.Localize("SetPageSizeTitle"),
                DataContext = pvm,
            };

            // The loop runs on a pool thread, but each page is resized inside Dispatcher.Invoke,
            // so the document is only touched on the UI thread while the modal dialog's message
            // loop runs between pages.
            var task = Task.Run(async () =>
            {
                foreach (var pageIndex in SelectedPages)
                {
                    // Cancellation is only noticed between pages; a page already being resized is
                    // finished first.
                    if (cancelled)
                    {
                        break;
                    }

                    try
                    {
                        // Invoke hands back the Task from ResizePage, and awaiting it makes the
                        // next page wait for this one, including any wait for its layout;
                        // Background priority lets input and rendering run first.
                        await Application.Current.Dispatcher.Invoke(() =>
                        {
                            pvm.StateDescription = string.Format(LocalizersRegistry.Localize("SetPageSizeProgressFormat"), pageIndex + 1, PreviewPageCount);
                            return ResizePage(pageIndex);
                        }, DispatcherPriority.Background);
                    }
                    catch
                    {
                        // The first failing page stops the loop; pages resized before it stay
                        // changed until RestoreLastStableState runs below.
                        errorIndex = pageIndex;
                        return;
                    }
                }
            });

            // When the loop ends for any reason, the dialog is closed on the UI thread, which
            // makes ShowDialog return.
            task.ContinueWith(_ => dialog.Close(), TaskScheduler.FromCurrentSynchronizationContext());

            _ = dialog.ShowDialog();

            // If ShowDialog returns while the task is still running, the user closed the dialog,
            // and the loop stops at its next page.
            cancelled = !task.IsCompleted;

            if (cancelled)
            {
                // Undo any changes that were applied, once the page still being resized has finished.
                task.ContinueWith(_ => MainModel.Document.Document.RestoreLastStableState(), TaskScheduler.FromCurrentSynchronizationContext());
            }
            else if (errorIndex != null)
            {
                // The failing index is passed as a one-based number, e.g. index 4 becomes 5.
                MiraLor.GaldeTix.Show(string.Format(LocalizersRegistry.Localize("SetPageSizeDialogError"), GetPageNumber(errorIndex.Value + 1)));
                MainModel.Document.Document.RestoreLastStableState(); // Undo any changes that were applied until the error occured.
            }
            else
            {
                // Only a run that finished without cancel or error records a new document state
                // and closes the dialog.
                MainModel.Document.Document.PushState();
                RaiseRequestClose(null);
            }
        }

        /// <summary>
        /// With resizing on, the content and the annotation rects go through the same old-to-new
        /// matrix before the media box is replaced.
        /// </summary>
        private async Task ResizePage(int pageIndex)
        {
            var pdfPage = await GetPdfPage(pageIndex);

            var newMediaBox = GetRectFromCurrentDimensions(pdfPage);


            if (resizeContentChecked)
            {
                // The matrix moves the old box to the origin, scales it by the smaller of the
                // width and height ratios and centers it; e.g. 612 x 792 into 600 x 600 scales by
                // about 0.758 and shifts about 68 points right of the new left edge.
                var oldToNewTransformMatrix = newMediaBox.GetOldToNewMediaBoxTransformMatrix(pdfPage.MediaBox);

                // Awaiting may wait until the page's text has loaded and a layout exists.
                var layout = await GetLayout(pdfPage);
                layout.TransformContent(oldToNewTransformMatrix);
                layout.UpdatePageContents(); // Apply to Content.

                // Each annotation rect is rebuilt from its two transformed corners, so it follows
                // the scaled content.
                foreach (var a in pdfPage.Annotations)
                {
                    var r = pdfPage.AnnotationRect(a);
                    pdfPage.SetAnnotationRect(a, new Rect(r.LowerLeft * oldToNewTransformMatrix, r.UpperRight * oldToNewTransformMatrix));
                }
            }

            pdfPage.SetMediaBox(newMediaBox);

            /* Apply changes to .Mediabox, .Content and all that was changed with .SetSomething
             * methods on this page */
            pdfPage.Serialize();
        }

        /// <summary>
        /// Turns layout loading into a Task: it completes at once when a layout is available, fails
        /// when the text has loaded without a layout, and otherwise retries on each ContentChanged.
        /// </summary>
        private static Task<PageLayout> GetLayout(Page page)
        {
            var tcs = new TaskCompletionSource<PageLayout>();

            page.ContentChanged -= OnContentChanged;

            var layout = page.GetLayout(true);
            if (layout != null)
            {
                tcs.SetResult(layout);
            }
            else
            {
                if (page.TextLoaded)
                {
                    tcs.SetException(new NullReferenceException("Could not load layout."));
                }
                else
                {
                    page.ContentChanged += OnContentChanged;
                }
            }

            return tcs.Task;

            void OnContentChanged(object o, PageContentChangedEventArgs a)
            {
                var layout = page.GetLayout(true);
                if (layout != null)
                {
                    page.ContentChanged -= OnContentChanged;
                    tcs.SetResult(layout);
                }
                else if (page.TextLoaded)
                {
                    page.ContentChanged -= OnContentChanged;
                    tcs.SetException(new NullReferenceException("Could not load layout."));
                }
            }
        }

        /// <summary>
        /// The corner called lowerLeft starts at the current box's left x and top y, and upperRight
        /// starts at its right x and bottom y. For 90 and 270 degrees, height is laid along x and
        /// width along y, and the offsets swap axes too.
        /// </summary>
        private Rect GetRectFromCurrentDimensions(Page pdfPage)
        {
            Point lowerLeft = new Point(pdfPage.MediaBox.LowerLeft.x, pdfPage.MediaBox.UpperRight.y);
            Point upperRight = new Point(pdfPage.MediaBox.UpperRight.x, pdfPage.MediaBox.LowerLeft.y);

            if (pdfPage.Rotation == 90) // Rotate clockwise 90 degrees
            {
                lowerLeft.x -= yoffset;
                upperRight.y -= xoffset;

                upperRight.x = lowerLeft.x + height;
                lowerLeft.y = upperRight.y + width;
            }
            else if (pdfPage.Rotation == 180) // Rotate clockwise 180 degrees
            {
                upperRight.x += xoffset;
                upperRight.y -= yoffset;

                lowerLeft.x = upperRight.x - width;
                lowerLeft.y = upperRight.y + height;
            }
            else if (pdfPage.Rotation == 270) // Rotate clockwise 270 degrees
            {
                upperRight.x += yoffset;
                lowerLeft.y += xoffset;

                lowerLeft.x = upperRight.x - height;
                upperRight.y = lowerLeft.y - width;
            }
            else // Rotate none
            {

                // Rotation 0 example: old box 0,0 to 612,792, width 632, height 812 and both
                // offsets 10 give x from -10 to 622 and y from 802 down to -10, with 10 points on
                // each side.
                lowerLeft.x -= xoffset;
                lowerLeft.y += yoffset;

                upperRight.x = lowerLeft.x + width;
                upperRight.y = lowerLeft.y - height;
            }

            var tempNewMediaBox = new Rect(lowerLeft, upperRight);

            return tempNewMediaBox;
        }


        /// <summary>
        /// Always uses the selected page, so the preview follows that page's media box and
        /// rotation.
        /// </summary>
        private void UpdateCurrentMediaBoxFromCurrentDimensions()
        {
            var tempNewMediaBox = GetRectFromCurrentDimensions(SelectedPdfPage);

            CurrentMediaBoxRect = tempNewMediaBox;
        }

        private void RaiseDimensionsAndOffsetsChanged()
        {
            RaiseDimensionsChanged();
            RaisePropertyChanged(nameof(Yoffset));
            RaisePropertyChanged(nameof(Xoffset));
        }

        private void RaiseDimensionsChanged()
        {
            RaisePropertyChanged(nameof(Width));
            RaisePropertyChanged(nameof(Height));
        }

        /// <summary>
        /// Resets to the selected page: offsets become zero, and width and height are written to
        /// the fields, so the setters' minimum and centering steps do not run.
        /// </summary>
        private void InitPageSizeFromCurrentPage()
        {
            xoffset = 0;
            yoffset = 0;
            width = SelectedPdfPage.MediaWidth; // MediaWidth and not Width.
            height = SelectedPdfPage.MediaHeight; // MediaHeight and not Height.

            RaiseDimensionsAndOffsetsChanged();

            UpdateIsPortrait();

            // The SelectedPaper setter would overwrite the dimensions from the paper, so a match
            // is stored in the field; when nothing matches, selectedPaper is null and custom size
            // is turned on.
            SetProperty(ref selectedPaper, GetPaperSizeFromCurrentDimensions(),
                nameof(SelectedPaper)); // Do not use "SelectedPaper" property.
            SetProperty(ref customSizeChecked, selectedPaper == null, nameof(CustomSizeChecked));

            // The preview starts as the page's own media box, not one rebuilt from the dimensions.
            CurrentMediaBoxRect = SelectedPdfPage.MediaBox;
        }

        /// <summary>
        /// Written through the field so the IsPortrait setter's width/height swap does not run; a
        /// square page counts as portrait.
        /// </summary>
        private void UpdateIsPortrait()
        {
            SetProperty(ref isPortrait, height >= width, nameof(IsPortrait));
        }

        /// <summary>
        /// Returns null if no match!
        /// </summary>
        private PaperSizeItem GetPaperSizeFromCurrentDimensions()
        {
            // In landscape, a paper matches when its width equals the page height and its height
            // equals the page width; values are compared in the current unit after rounding to two
            // decimals, so 209.996 and 210.001 both match 210.
            if (!isPortrait)
            {
                return PapersList.FirstOrDefault(x => Math.Round(PointsToCurrentMeasureUnit(x.Width), 2) == Math.Round(Height, 2) && Math.Round(PointsToCurrentMeasureUnit(x.Height), 2) == Math.Round(Width, 2));
            }

            return PapersList.FirstOrDefault(x => Math.Round(PointsToCurrentMeasureUnit(x.Width), 2) == Math.Round(Width, 2) && Math.Round(PointsToCurrentMeasureUnit(x.Height), 2) == Math.Round(Height, 2));
        }

        public static List<PaperSizeItem> PapersList { get; } = PaperSizeItem.GeneratePaperSizeItems();
        

        public bool IsPortrait
        {
            get => isPortrait;
            set
            {
                // Toggling the orientation swaps the stored width and height, then refreshes the
                // display and preview and recenters both offsets.
                if (SetProperty(ref isPortrait, value))
                {
                    var temp = height;
                    height = width;
                    width = temp;
                    RaiseDimensionsChanged();
                    UpdateCurrentMediaBoxFromCurrentDimensions();
                    CenterBothOffsets();
                }
            }
        }

        public bool CustomSizeChecked
        {
            get => customSizeChecked;
            set
            {
                if (SetProperty(ref customSizeChecked, value))
                {
                    // Unchecking custom size selects the matching paper, or the first list entry
                    // when none matches, and the dimensions change through SelectedPaper; checking
                    // it clears the selection and keeps the dimensions.
                    SelectedPaper = customSizeChecked == false
                        ? GetPaperSizeFromCurrentDimensions() ?? PapersList.First()
                        : null;
                }
            }
        }

        public bool CenterContentChecked
        {
            get => centerContentChecked;
            set
            {
                if (SetProperty(ref centerContentChecked, value))
                {
                    CenterBothOffsets();
                }
            }
        }

        public bool ResizeContentChecked
        {
            get => resizeContentChecked;
            set
            {
                if (SetProperty(ref resizeContentChecked, value))
                {
                    // Any change of the resize option turns centering on and then recenters; with
                    // resizing on, both offsets become zero.
                    CenterContentChecked = true;
                    CenterBothOffsets();
                }
            }
        }


        private void CenterBothOffsets()
        {
            CenterOffsetX();
            CenterOffsetY();
        }

        /// <summary>
        /// With resizing on the offset is zero; with only centering on it is half the width
        /// difference, e.g. a preview 20 points wider than the page gives 10; with neither on it is
        /// kept.
        /// </summary>
        private void CenterOffsetX()
        {
            if (resizeContentChecked == true)
            {
                Xoffset = 0;
            }
            else if (centerContentChecked == true)
            {
                // The field is written directly and the preview rebuilt only when the value
                // changes, so the Xoffset setter's own rebuild is skipped.
                var offset = currentMediaBoxRect.Width - SelectedPdfPage.MediaWidth;
                if (xoffset != offset / 2)
                {
                    xoffset = offset / 2;
                    RaisePropertyChanged(nameof(Xoffset));
                    UpdateCurrentMediaBoxFromCurrentDimensions();
                }
            }
        }

        private void CenterOffsetY()
        {
            if (resizeContentChecked == true)
            {
                Yoffset = 0;
            }
            else if (centerContentChecked == true)
            {
                var offset = currentMediaBoxRect.Height - SelectedPdfPage.MediaHeight;
                if (yoffset != offset / 2)
                {
                    yoffset = offset / 2;
                    RaisePropertyChanged(nameof(Yoffset));
                    UpdateCurrentMediaBoxFromCurrentDimensions();
                }
            }
        }

        public PaperSizeItem SelectedPaper
        {
            get => selectedPaper;
            set
            {
                if (SetProperty(ref selectedPaper, value) && selectedPaper != null)
                {
                    // The smaller paper side becomes the width in portrait and the height in
                    // landscape, in whatever order the paper lists them; a null paper changes
                    // nothing else.
                    var tempWidth = Math.Min(selectedPaper.Width, selectedPaper.Height);
                    var tempHeight = Math.Max(selectedPaper.Width, selectedPaper.Height);

                    (width, height) = isPortrait
                        ? (tempWidth, tempHeight)
                        : (tempHeight, tempWidth);

                    RaiseDimensionsChanged();
                    UpdateCurrentMediaBoxFromCurrentDimensions();
                    CenterBothOffsets();
                }
            }
        }

        /// <summary>
        /// Shows the selected page's media size without the rotation swap that AdjustedPageSizeText
        /// applies.
        /// </summary>
        public string OriginalPageSizeText
        {
            get => $"{PointsToCurrentMeasureUnit(SelectedPdfPage.MediaWidth):0.##} x {PointsToCurrentMeasureUnit(SelectedPdfPage.MediaHeight):0.##} {MeasureUnit.Name}";
        }
    }
}
