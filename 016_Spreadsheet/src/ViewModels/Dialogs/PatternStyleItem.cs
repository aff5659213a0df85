/*
 * Describes one gallery entry in the Pattern fill dialog: a pattern type, an automation id, a
 * localized tooltip, and two preview images. The tooltip is worked out from Type each time it is
 * read. Only the two image properties raise change notifications; setting Type or AutomationId
 * after binding does not refresh the view, and that includes the tooltip.
 */
using System.ComponentModel;
using System.Windows.Media;
using ExcelLibInterop;
using OfficeSuite.Localization.Resources;

namespace Spreadsheet.ViewModels.Dialogs
{
    // One pattern type in the Pattern fill dialog's gallery.
    class PatternStyleItem : INotifyPropertyChanged
    {
        private ImageSource previewImage;
        private ImageSource selectedPreviewImage;

        /// <summary>
        /// Drives ToolTipText; it is read again on each tooltip request and not cached.
        /// </summary>
        public EPatternType Type { get; set; }

        public string AutomationId { get; set; }

        /// <summary>
        /// Maps each listed pattern type to its localized name in OfficeStrings.
        /// </summary>
        public string ToolTipText
        {
            get
            {
                return Type switch
                {
                    EPatternType.epatSolid => OfficeStrings.tdPatternSolid,
                    EPatternType.epat75oftheforegroundblocksand25ofthebackgroundblocks => OfficeStrings.tdPatternGray75,
                    EPatternType.epat50oftheforegroundblocksand50ofthebackgroundblocks => OfficeStrings.tdPatternGray50,
                    EPatternType.epat25oftheforegroundblocksand75ofthebackgroundblocks => OfficeStrings.tdPatternGray25,
                    EPatternType.epat12point5oftheforegroundblocksand87point5ofthebackgroundblocks => OfficeStrings.tdPatternGray125,
                    EPatternType.epat6point25oftheforegroundblocksand93point75ofthebackgroundblocks => OfficeStrings.tdPatternGray625,
                    EPatternType.repattern4x4WideUpwardDiagonalStripe => OfficeStrings.tdPatternHorizontalStripe,
                    EPatternType.repattern4x4WideDownwardDiagonalStripe => OfficeStrings.tdPatternVerticalStripe,
                    EPatternType.epattern4x4CornersAndDiagonalLightDownwardDiagonalStripe => OfficeStrings.tdPatternReverseDiagonalStripe,
                    EPatternType.epattern4x4CornersAndDiagonalLightUpwardDiagonalStripe => OfficeStrings.tdPatternDiagonalStripe,
                    EPatternType.epattern12point5HorizontalandDiagonalCross => OfficeStrings.tdPatternDiagonalCross,
                    EPatternType.epattern6point25HorizontalandDiagonalCross => OfficeStrings.tdPatternThickDiagonalCross,
                    EPatternType.epattern6point25HorizontalLight => OfficeStrings.tdPatternThinHorizontalStripe,
                    EPatternType.epattern6point25VerticalLight => OfficeStrings.tdPatternThinVerticalStripe,
                    EPatternType.epattern6point25CornersAndDiagonalLight => OfficeStrings.tdPatternThinReverseDiagonalStripe,
                    EPatternType.epattern6point25DiagonalLight => OfficeStrings.tdPatternThinDiagonalStripe,
                    EPatternType.epattern6point25HorizontalandDiagonalLight => OfficeStrings.tdPatternThinHorizontalCross,
                    EPatternType.epattern6point25HorizontalandDiagonalCross => OfficeStrings.tdPatternThinDiagonalCross,
                    _ => Type.ToString(),
                };
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when a different image object is assigned, so setting the
        /// same image again is silent.
        /// </summary>
        public ImageSource PreviewImage
        {
            get => previewImage;
            set
            {
                if (previewImage != value)
                {
                    previewImage = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PreviewImage)));
                }
            }
        }

        /// <summary>
        /// A second image with its own notification, handled the same way as PreviewImage and
        /// independent of it.
        /// </summary>
        public ImageSource SelectedPreviewImage
        {
            get => selectedPreviewImage;
            set
            {
                if (selectedPreviewImage != value)
                {
                    selectedPreviewImage = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedPreviewImage)));
                }
            }
        }

        /// <summary>
        /// Raised only by the two image setters, each with its own property name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
