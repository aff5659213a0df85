/*
 * Represents one paper size for the print menu, built from a System.Drawing.Printing PaperSize or
 * restored from a slash-separated string, with dimensions held as Inches. It formats the size for
 * display in the user's unit and converts it to a WPF PageMediaSize. Sizes are compared by
 * dimensions only, within a tolerance just under a hundredth of an inch, optionally ignoring
 * orientation.
 */
using System;
using System.Drawing.Printing;
using System.Globalization;
using System.Printing;
using System.Text;
using System.Windows.Media;
using QuareFen.Localization.Resources;
using MiraLor.Descriptors;
using MiraLor.MeasurementUnits;
using static quarefen.MeasureTypes;

namespace MiraLor
{
    [System.Diagnostics.DebuggerDisplay("{" + nameof(DebuggerDisplay) + "}")]
    public class PrinterPageSizes : ViewModelBase
    {
        /// <summary>
        /// Dimensions within this of each other count as equal: 8.5 and 8.505 match, while 8.5 and
        /// 8.51 do not.
        /// </summary>
        static readonly double PAGESIZE_EPSILON = 0.00999; // just under 0.01 inches, the hundreadths which are returned as i.e. PaperSize.Width    

        #region Constructors

        public PrinterPageSizes() { }

        public PrinterPageSizes(PaperSize size)
        {
            // PaperSize reports width and height as integer hundredths of an inch, e.g. 850 for
            // 8.5 inches, which is why the HundredthsOfInch wrapper is used.
            Height = new HundredthsOfInch(size.Height);
            Width = new HundredthsOfInch(size.Width);
            Kind = size.Kind;
            // When the descriptor yields no name, the enum member name is used instead.
            PaperName = GetPaperSizeName(Kind);
            
            if (string.IsNullOrEmpty(PaperName))
            {
                PaperName = size.Kind.ToString();
            }

            RawKind = size.RawKind;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The invariant culture keeps the decimal separator a dot. Name "Letter" with width 8.5
        /// and height 11 gives "Letter/8.5/11", the layout InitFromString reads back.
        /// </summary>
        public string UniqueIdentifier =>
            $"{PaperName}/{Width.Value.ToString(NumberFormatInfo.InvariantInfo)}/{Height.Value.ToString(NumberFormatInfo.InvariantInfo)}";

        public ImageSource Image { get; set; }

        public Inches Height { get; set; }
        public Inches Width { get; set; }
        public PaperKind Kind { get; set; }
        public string PaperName { get; set; }

        // do not change the property name as xaml stylesheet rely on
        public string PaperDimensions
        {
            get
            {
                return ConvertMetrics();
            }
        }

        public int RawKind { get; set; }

        /// <summary>
        /// Custom sizes share one Kind, so RawKind tells them apart. Kind A4 gives
        /// "PaperSizeA4Item", and a custom size with RawKind 256 gives "PaperSizeCustom256Item".
        /// </summary>
        public string AutomationId
        => Kind != PaperKind.Custom
                ? $"PaperSize{Kind}Item"
                : $"PaperSizeCustom{RawKind}Item";

        public string DebuggerDisplay
        => PaperName + " " + PaperDimensions;

        #endregion

        #region Public Methods

        public static string GetPaperSizeName(PaperKind paper)
        {
            return PaperKindDescriptor.GetDescription(paper);
        }

        public static string GetPaperSizeName(PageMediaSizeName paper)
        {
            return GetPaperSizeName(paper.ToPaperKind());
        }

        public PageMediaSize ToPageMediaSize()
        {
            // PageMediaSize takes device-independent pixels, so both dimensions are converted and
            // the kind is mapped to its media size name.
            var w = new DeviceIndependentPixels(Width);
            var h = new DeviceIndependentPixels(Height);
            return new PageMediaSize(Kind.ToPageMediaSizeName(), w, h);
        }

        /// <summary>
        /// Raises the change notification for PaperDimensions
        /// </summary>
        public void NotifyPageSizeChanged()
        {
            // Call this after changing Width or Height, since those setters raise no notification
            // themselves.
            NotifyPropertyChanged(nameof(PaperDimensions));
        }

        #endregion

        #region Private Methods

        #region Equals

        /// <summary>
        /// Only width and height are compared; name, kind and raw kind are ignored.
        /// </summary>
        public bool Equals(PrinterPageSizes rhs)
            => Equals(rhs.Width, rhs.Height);

        /// <summary>
        /// May be called to compare the current page size value with a specified one. 
        /// </summary>
        public bool Equals(Inches w, Inches h) =>
            Inches.AlmostEqual(w, Width, PAGESIZE_EPSILON) &&
            Inches.AlmostEqual(h, Height, PAGESIZE_EPSILON);

        /// <summary>
        /// May be called to compare the current page size value with a specified one,
        /// considering that both orientations are considered to be similar - therefore
        /// could be considered <see cref="Equals"/> having swapped their width and height.
        /// </summary>
        public bool EqualsOrientationIrrelevant(Inches w, Inches h) =>
            Equals(w, h) || Equals(h, w);

        #endregion

        /// <summary>
        /// Only a three-part string changes anything. If a dimension fails to parse, the name is
        /// still replaced while Width and Height keep their previous values. Kind and RawKind are
        /// never restored from the string.
        /// </summary>
        public void InitFromString(string size)
        {
            var parts = size.Split('/');

            if (parts.Length == 3)
            {
                PaperName = parts[0];

                if (double.TryParse(parts[1], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out var width) &&
                    double.TryParse(parts[2], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out var height))
                {
                    Width = new Inches(width);
                    Height = new Inches(height);
                }
            }
        }

        public PrinterPageSizes Clone()
        {
            // Image is not copied.
            return new PrinterPageSizes {PaperName = PaperName, Width = Width, Height = Height, Kind = Kind, RawKind = RawKind};
        }

        private string ConvertMetrics()
        {
            // Width and Height are read as inches. For units other than millimetre or inch, the
            // plain "{0} x {1}" format and the converter's default display type apply.
            var converter = new UnitConverter();
            var format = "{0} x {1}";

            if (MeasureUnitsManager.CurrentUserMeasureUnit == UnitType.Millimeter)
            {
                converter.DisplayValueType = UnitType.Millimeter;
                format = SharedStrings.SizeMenuCmFormat;
            }
            else if (MeasureUnitsManager.CurrentUserMeasureUnit == UnitType.Inch)
            {
                converter.DisplayValueType = UnitType.Inch;
                format = SharedStrings.SizeMenuInchFormat;
            }

            converter.ValueType = UnitType.Inch;

            var w = converter.Convert((double)Width, typeof(string), null, null);
            var h = converter.Convert((double)Height, typeof(string), null, null);

            return string.Format(format, w, h);
        }

        #endregion
    }
}
