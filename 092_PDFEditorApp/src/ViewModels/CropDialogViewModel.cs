/*
 * Lets the user crop selected PDF pages by editing four margins, held in points and shown in the
 * current measure unit. Editing a margin rebuilds the crop rectangle from the selected page's
 * media box and rotation. Setting the rectangle, directly or through Reset, works the other way:
 * it derives the margins, rounds and clamps them, then rebuilds the rectangle. Both paths write
 * the backing fields directly, so they do not call each other in a loop. Cropping applies the same
 * margins to every selected page, then records one document state.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Logging;
using PDF;
using Prism.Commands;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace PDFEditorApp.ViewModels
{
    internal class CropDialogViewModel : PagePreviewDialogViewModelBase
    {
        #region Private fields
        /// <summary>
        /// Smallest width and height, in points, that the cropped area may keep.
        /// </summary>
        private const int MinDimension = 20;
        /// <summary>
        /// Margins are in points and refer to the page's edges as displayed, after rotation.
        /// </summary>
        private double topMargin;
        private double bottomMargin;
        private double leftMargin;
        private double rightMargin;
        private Rect currentPdfCropRect;
        #endregion

        #region Construction and initialization
        public CropDialogViewModel(ILogger logger)
            : base(logger)
        {
            CropCommand = new DelegateCommand(Crop);
            // Goes through the CurrentPdfCropRect setter, so restoring the page's existing crop
            // box also resets the four margins, when it differs from the current rectangle.
            ResetCommand = new DelegateCommand(() => CurrentPdfCropRect = SelectedPdfPage.CropBox);
        }

        public override void OnDialogOpened(IDialogParameters dialogParameters)
        {
            var parameters = (Dialogs.Parameters.CropDialogParameters)dialogParameters;
            // The handler is never detached here, so it runs on every later PreviewPage change,
            // not just the first.
            PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(PreviewPage) && parameters.SelectedPages?.Count > 0)
                {
                    NavigatePageFirst();
                }
            };
            CustomRangeText = PageRangesToString(parameters.SelectedPages);
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Margins are kept across pages; only the rectangle is rebuilt for the new page.
        /// </summary>
        protected override void OnSelectedPageChanged() => UpdateCurrentPdfCropRectFromCurrentMargins();

        /// <summary>
        /// Stored values are in points and do not change with the unit, so only the displayed
        /// values are re-announced.
        /// </summary>
        protected override void OnMeasureUnitChanged()
        {
            RaiseMarginsChanged();
            RaisePropertyChanged(nameof(CroppedPageSizeText));
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Points.
        /// </summary>
        public Rect CurrentPdfCropRect
        {
            get => currentPdfCropRect;
            set
            {
                // UpdateCurrentPdfCropRectFromCurrentMargins sets the field without calling this
                // setter, so the margins derived here do not re-enter it.
                if (SetProperty(ref currentPdfCropRect, value))
                {
                    UpdateMarginsFromPdfCropRect(currentPdfCropRect);
                    RaisePropertyChanged(nameof(CroppedPageSizeText));
                }
            }
        }

        /// <summary>
        /// Height comes first, then width, each shown with at most two decimals.
        /// </summary>
        public string CroppedPageSizeText => string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("CropDialogCroppedPageSize"), $"{PointsToCurrentMeasureUnit(currentPdfCropRect.Height):0.##} x {PointsToCurrentMeasureUnit(currentPdfCropRect.Width):0.##} {MeasureUnit.Name}");

        public double TopMargin
        {
            get => PointsToCurrentMeasureUnit(topMargin);
            set
            {
                value = CurrentMeasureUnitToPoints(value);
                // Keeps top plus bottom at least MinDimension below the media height. For example,
                // with MediaHeight 792 and bottom 300, a top of 500 becomes 792 - 300 - 20 = 472.
                if (value + bottomMargin + MinDimension > SelectedPdfPage.MediaHeight)
                {
                    value = SelectedPdfPage.MediaHeight - bottomMargin - MinDimension;
                }

                if (SetProperty(ref topMargin, value))
                {
                    UpdateCurrentPdfCropRectFromCurrentMargins();
                }
            }
        }

        public double BottomMargin
        {
            get => PointsToCurrentMeasureUnit(bottomMargin);
            set
            {
                value = CurrentMeasureUnitToPoints(value);
                if (value + topMargin + MinDimension > SelectedPdfPage.MediaHeight)
                {
                    value = SelectedPdfPage.MediaHeight - topMargin - MinDimension;
                }

                if (SetProperty(ref bottomMargin, value))
                {
                    UpdateCurrentPdfCropRectFromCurrentMargins();
                }
            }
        }

        public double LeftMargin
        {
            get => PointsToCurrentMeasureUnit(leftMargin);
            set
            {
                value = CurrentMeasureUnitToPoints(value);
                // Left and right are checked against the media width in the same way.
                if (value + rightMargin + MinDimension > SelectedPdfPage.MediaWidth)
                {
                    value = SelectedPdfPage.MediaWidth - rightMargin - MinDimension;
                }

                if (SetProperty(ref leftMargin, value))
                {
                    UpdateCurrentPdfCropRectFromCurrentMargins();
                }
            }
        }

        public double RightMargin
        {
            get => PointsToCurrentMeasureUnit(rightMargin);
            set
            {
                value = CurrentMeasureUnitToPoints(value);
                if (value + leftMargin + MinDimension > SelectedPdfPage.MediaWidth)
                {
                    value = SelectedPdfPage.MediaWidth - leftMargin - MinDimension;
                }

                if (SetProperty(ref rightMargin, value))
                {
                    UpdateCurrentPdfCropRectFromCurrentMargins();
                }
            }
        }

        public ICommand ResetCommand { get; }

        public ICommand CropCommand { get; }
        #endregion

        #region Private methods
        private void Crop()
        {
            // Invalid page ranges stop the crop here and leave the dialog open.
            if (!ValidateCustomRanges())
            {
                return;
            }

            // The crop task is not awaited; it is handed to Forget together with the logger.
            CropPages().Forget(logger);
        }

        private async Task CropPages()
        {
            try
            {
                // Each page's rectangle is computed from its own media box and rotation, so pages
                // of different sizes keep the same margins rather than the same rectangle.
                foreach (int pageNumber in SelectedPages)
                {
                    Page page = await GetPdfPage(pageNumber);
                    Rect rect = GetPdfCropRectFromCurrentMargins(page);
                    page.SetCropBox(rect);
                    page.Serialize();
                }

                // One state is pushed for the whole batch; an exception on any page rolls the
                // document back to its last stable state instead.
                MainModel.Document.Document.PushState();
            }
            catch (Exception ex)
            {
                MainModel.Document.Document.RestoreLastStableState();
                logger.LogError(ex);
            }

            // Reached after success and after failure alike.
            RaiseRequestClose(null);
        }

        /// <summary>
        /// Moves the media box's upper-right corner inward by the top and right margins, and its
        /// lower-left corner inward by the bottom and left margins. The page rotation decides which
        /// PDF axis each displayed margin moves; angles other than 90, 180 and 270 use the
        /// unrotated mapping. For example, at 0 degrees with media box (0,0)-(612,792), top and
        /// bottom 36 and left and right 18, the result is (18,36)-(594,756).
        /// </summary>
        private Rect GetPdfCropRectFromCurrentMargins(Page pdfPage)
        {
            Rect mediaBox = pdfPage.MediaBox;
            Point upperRight = mediaBox.UpperRight;
            Point lowerLeft = mediaBox.LowerLeft;
            // If the margins are too large for this page, which can happen when one set is applied
            // to a smaller page, the full media box is returned.
            if (leftMargin + rightMargin + MinDimension <= pdfPage.MediaWidth && topMargin + bottomMargin + MinDimension <= pdfPage.MediaHeight)
            {
                if (pdfPage.Rotation == 90)
                {
                    upperRight.y -= rightMargin;
                    upperRight.x -= bottomMargin;
                    lowerLeft.y += leftMargin;
                    lowerLeft.x += topMargin;
                }
                else if (pdfPage.Rotation == 180)
                {
                    upperRight.y -= bottomMargin;
                    upperRight.x -= leftMargin;
                    lowerLeft.y += topMargin;
                    lowerLeft.x += rightMargin;
                }
                else if (pdfPage.Rotation == 270)
                {
                    upperRight.y -= leftMargin;
                    upperRight.x -= topMargin;
                    lowerLeft.y += rightMargin;
                    lowerLeft.x += bottomMargin;
                }
                else
                {
                    upperRight.y -= topMargin;
                    upperRight.x -= rightMargin;
                    lowerLeft.y += bottomMargin;
                    lowerLeft.x += leftMargin;
                }
            }

            return new Rect(upperRight, lowerLeft);
        }

        private void UpdateCurrentPdfCropRectFromCurrentMargins()
        {
            // Passing the name CurrentPdfCropRect raises that property's change notification
            // without running its setter.
            Rect newPdfCropRect = GetPdfCropRectFromCurrentMargins(SelectedPdfPage);
            if (SetProperty(ref currentPdfCropRect, newPdfCropRect, nameof(CurrentPdfCropRect)))
            {
                RaisePropertyChanged(nameof(CroppedPageSizeText));
            }
        }

        /// <summary>
        /// Inverse of GetPdfCropRectFromCurrentMargins, using the same rotation mapping.
        /// </summary>
        private void UpdateMarginsFromPdfCropRect(Rect pdfCropRect)
        {
            Rect mediaBox = SelectedPdfPage.MediaBox;
            if (SelectedPdfPage.Rotation == 90)
            {
                rightMargin = mediaBox.UpperRight.y - pdfCropRect.UpperRight.y;
                bottomMargin = mediaBox.UpperRight.x - pdfCropRect.UpperRight.x;
                leftMargin = pdfCropRect.LowerLeft.y - mediaBox.LowerLeft.y;
                topMargin = pdfCropRect.LowerLeft.x - mediaBox.LowerLeft.x;
            }
            else if (SelectedPdfPage.Rotation == 180)
            {
                bottomMargin = mediaBox.UpperRight.y - pdfCropRect.UpperRight.y;
                leftMargin = mediaBox.UpperRight.x - pdfCropRect.UpperRight.x;
                topMargin = pdfCropRect.LowerLeft.y - mediaBox.LowerLeft.y;
                rightMargin = pdfCropRect.LowerLeft.x - mediaBox.LowerLeft.x;
            }
            else if (SelectedPdfPage.Rotation == 270)
            {
                leftMargin = mediaBox.UpperRight.y - pdfCropRect.UpperRight.y;
                topMargin = mediaBox.UpperRight.x - pdfCropRect.UpperRight.x;
                rightMargin = pdfCropRect.LowerLeft.y - mediaBox.LowerLeft.y;
                bottomMargin = pdfCropRect.LowerLeft.x - mediaBox.LowerLeft.x;
            }
            else
            {
                topMargin = mediaBox.UpperRight.y - pdfCropRect.UpperRight.y;
                rightMargin = mediaBox.UpperRight.x - pdfCropRect.UpperRight.x;
                bottomMargin = pdfCropRect.LowerLeft.y - mediaBox.LowerLeft.y;
                leftMargin = pdfCropRect.LowerLeft.x - mediaBox.LowerLeft.x;
            }

            // Rounds each margin to whole points; a crop edge outside the media box gives 0 rather
            // than a negative margin.
            topMargin = Math.Max(0, Math.Round(topMargin));
            bottomMargin = Math.Max(0, Math.Round(bottomMargin));
            leftMargin = Math.Max(0, Math.Round(leftMargin));
            rightMargin = Math.Max(0, Math.Round(rightMargin));
            // Takes back any overrun of MinDimension. For example, height 100, top 50 and bottom
            // 45 give a gap of 15; the top gives up min(50, 8) = 8 and the bottom ceil(7) = 7,
            // leaving 42 and 38. If the bottom is not larger than its share, the whole gap comes
            // off the top: top 90 with bottom 5 becomes top 75.
            double verticalGap = topMargin + bottomMargin + MinDimension - SelectedPdfPage.MediaHeight;
            if (verticalGap > 0)
            {
                double extraSpaceForTop = Math.Min(topMargin, Math.Ceiling(verticalGap / 2));
                double extraSpaceForBottom = Math.Ceiling(verticalGap - extraSpaceForTop);
                if (bottomMargin > extraSpaceForBottom)
                {
                    topMargin -= extraSpaceForTop;
                    bottomMargin -= extraSpaceForBottom;
                }
                else
                {
                    topMargin -= verticalGap;
                }
            }

            // The same split is applied between the left and right margins.
            double horizontalGap = leftMargin + rightMargin + MinDimension - SelectedPdfPage.MediaWidth;
            if (horizontalGap > 0)
            {
                double extraSpaceForLeft = Math.Min(leftMargin, Math.Ceiling(horizontalGap / 2));
                double extraSpaceForRight = Math.Ceiling(horizontalGap - extraSpaceForLeft);
                if (rightMargin > extraSpaceForRight)
                {
                    leftMargin -= extraSpaceForLeft;
                    rightMargin -= extraSpaceForRight;
                }
                else
                {
                    leftMargin -= horizontalGap;
                }
            }

            // The fields were written directly, so listeners are notified here, and the rectangle
            // is rebuilt to match the adjusted margins.
            RaiseMarginsChanged();
            UpdateCurrentPdfCropRectFromCurrentMargins();
        }

        private void RaiseMarginsChanged()
        {
            RaisePropertyChanged(nameof(TopMargin));
            RaisePropertyChanged(nameof(RightMargin));
            RaisePropertyChanged(nameof(BottomMargin));
            RaisePropertyChanged(nameof(LeftMargin));
        }
        #endregion
    }
}
