/*
 * Describes one page-margin preset in millimetres, formats those values for display in the user's
 * chosen unit, and converts them to and from twips. A preset can be written to a slash-separated
 * string through UniqueIdentifier and rebuilt by TryCreateFromUniqueIdentifier, which picks the
 * mirror subclass when the string names it. The margins are plain fields, so writing them raises
 * no change notification; callers must then call NotifyMarginsChanged so bound display strings
 * refresh. Clone relies on the virtual GetCloneObject so a copy keeps the source's runtime type.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using QuareFen.Localization.Resources;
using MiraLor.Utils;

namespace MiraLor
{
    public class FileMenuPrintMarginItem : ViewModelBase
    {
        #region Public Members

        /// <summary>
        /// Margins are held in millimetres, the unit ConvertMetrics and InTwips read them as.
        /// </summary>
        public double Top;
        public double Left;
        public double Right;
        public double Bottom;
        public double Header;
        public double Footer;

        public string Title { get; set; }
        public string ImageKey { get; set; }
        public int Id;
        public bool IsCustom { get; set; }

        // do not change the property name as xaml stylesheet rely on
        public string TopMargin
            => ConvertMetrics(Top);

        public string BottomMargin
            => ConvertMetrics(Bottom);

        public string LeftMargin
            => ConvertMetrics(Left);

        public string RightMargin
            => ConvertMetrics(Right);

        public string HeaderMargin
            => ConvertMetrics(Header);

        public string FooterMargin
            => ConvertMetrics(Footer);

        /// <summary>
        /// Serialised as Top/Bottom/Left/Right/type name with the invariant culture, e.g.
        /// "25.4/25.4/19.05/19.05/MiraLor.FileMenuPrintMarginItem". Header, Footer, Title and Id
        /// are not included.
        /// </summary>
        public string UniqueIdentifier
            => $"{Top.ToString(NumberFormatInfo.InvariantInfo)}/{Bottom.ToString(NumberFormatInfo.InvariantInfo)}/{Left.ToString(NumberFormatInfo.InvariantInfo)}/{Right.ToString(NumberFormatInfo.InvariantInfo)}/{GetType().ToString()}";
        #region Margins getters and setters

        /// <summary>
        /// Margins - (left, right, top, bottom) sizes in twips
        /// </summary>
        public (int left, int right, int top, int bottom) InTwips
        {
            get
            {
                // Each millimetre value is converted to twips and truncated toward zero by the int
                // cast; 25.4 mm, one inch, gives 1440. The tuple order is left, right, top,
                // bottom, unlike UniqueIdentifier's top, bottom, left, right.
                return ((int)MeasureUnitsManager.Convert(UnitType.Millimeter, UnitType.Twips, Left),
                    (int)MeasureUnitsManager.Convert(UnitType.Millimeter, UnitType.Twips, Right),
                    (int)MeasureUnitsManager.Convert(UnitType.Millimeter, UnitType.Twips, Top),
                    (int)MeasureUnitsManager.Convert(UnitType.Millimeter, UnitType.Twips, Bottom));
            }
            set
            {
                // The setter converts back without rounding, so the millimetre values keep full
                // precision.
                Top = MeasureUnitsManager.ConvertWithoutRounding(UnitType.Twips, UnitType.Millimeter, value.top);
                Bottom = MeasureUnitsManager.ConvertWithoutRounding(UnitType.Twips, UnitType.Millimeter, value.bottom);
                Left = MeasureUnitsManager.ConvertWithoutRounding(UnitType.Twips, UnitType.Millimeter, value.left);
                Right = MeasureUnitsManager.ConvertWithoutRounding(UnitType.Twips, UnitType.Millimeter, value.right);
            }
        }

        #endregion

        #endregion

        #region Public Methods

        public static bool TryCreateFromUniqueIdentifier(string uniqueIdentifier,
            out FileMenuPrintMarginItem fileMenuPrintMarginItem)
        {
            // Parts are read in the order UniqueIdentifier writes them: top, bottom, left, right,
            // then an optional type name.
            var parts = uniqueIdentifier.Split('/');

            if (parts.Length.In(4, 5) &&
                double.TryParse(parts[0], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out var top) &&
                double.TryParse(parts[1], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out var bottom) &&
                double.TryParse(parts[2], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out var left) &&
                double.TryParse(parts[3], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out var right))
            {
                // Only a five-part string whose last part equals the mirror type's full name
                // yields a mirror item. A four-part string or any other type name yields a plain
                // item. Header, footer, title and id keep their defaults.
                if (parts.Length == 5 && parts[4] == typeof(FileMenuPrintMirrorMarginItem).ToString())
                {
                    fileMenuPrintMarginItem = new FileMenuPrintMirrorMarginItem
                    {
                        Top = top,
                        Bottom = bottom,
                        Left = left,
                        Right = right
                    };
                }
                else
                {
                    fileMenuPrintMarginItem = new FileMenuPrintMarginItem
                    {
                        Top = top,
                        Bottom = bottom,
                        Left = left,
                        Right = right
                    };
                }

                return true;
            }

            // A wrong part count or any unparsable margin leaves the out value null.
            fileMenuPrintMarginItem = null;
            return false;
        }

        /// <summary>
        /// Items match only if they have the exact same runtime type, so a mirror item never equals
        /// a plain one. Every margin, header and footer included, must also differ by less than
        /// threshold; with the default, 25.4 and 25.400005 match.
        /// </summary>
        public virtual bool Equals(FileMenuPrintMarginItem rhs, double threshold = 0.00001)
        {
            return rhs != null && GetType() == rhs.GetType()
                               && Math.Abs(Top - rhs.Top) < threshold
                               && Math.Abs(Right - rhs.Right) < threshold
                               && Math.Abs(Left - rhs.Left) < threshold
                               && Math.Abs(Bottom - rhs.Bottom) < threshold
                               && Math.Abs(Header - rhs.Header) < threshold
                               && Math.Abs(Footer - rhs.Footer) < threshold;
        }

        /// <summary>
        /// Only the four page-margin strings are raised here. Call this after writing Top, Bottom,
        /// Left or Right, since the fields notify nothing themselves.
        /// </summary>
        public void NotifyMarginsChanged()
        {
            NotifyPropertyChanged(nameof(TopMargin));
            NotifyPropertyChanged(nameof(BottomMargin));
            NotifyPropertyChanged(nameof(LeftMargin));
            NotifyPropertyChanged(nameof(RightMargin));
        }

        public FileMenuPrintMarginItem Clone()
        {
            // GetCloneObject supplies an empty instance of the right type, and every field and
            // property is then copied onto it.
            var clone = GetCloneObject();

            clone.Left = Left;
            clone.Top = Top;
            clone.Right = Right;
            clone.Bottom = Bottom;
            clone.Header = Header;
            clone.Footer = Footer;
            clone.Title = Title;
            clone.ImageKey = ImageKey;
            clone.Id = Id;
            clone.IsCustom = IsCustom;

            return clone;
        }

        /// <summary>
        /// Subclasses override this to return their own type, which is how Clone preserves it.
        /// </summary>
        protected virtual FileMenuPrintMarginItem GetCloneObject()
        {
            return new FileMenuPrintMarginItem();
        }

        #endregion

        #region Private Methods

        private string ConvertMetrics(double margin)
        {
            // The stored value is always read as millimetres; only the display unit and the format
            // string follow the user's setting.
            var converter = new UnitConverter {ValueType = UnitType.Millimeter};
            var format = "{0}";

            if (MeasureUnitsManager.CurrentUserMeasureUnit == UnitType.Millimeter)
            {
                converter.DisplayValueType = UnitType.Millimeter;
                format = SharedStrings.MarginMenuMmFormat;
            }
            else if (MeasureUnitsManager.CurrentUserMeasureUnit == UnitType.Inch)
            {
                converter.DisplayValueType = UnitType.Inch;
                format = SharedStrings.MarginMenuInchFormat;
            }

            // For any unit other than millimetre or inch, DisplayValueType stays unset and the
            // plain "{0}" format is used.
            var conValue = converter.Convert(margin, typeof(string), null, null);

            return string.Format(format, conValue);
        }

        /// <summary>
        /// These are virtual so a subclass can supply its own side labels.
        /// </summary>
        public virtual string TopMarginTitle { get; } =
            SharedStrings.miLayoutMenuMargin_Top;

        public virtual string BottomMarginTitle { get; } =
            SharedStrings.miLayoutMenuMargin_Bottom;

        public virtual string LeftMarginTitle { get; } =
            SharedStrings.miLayoutMenuMargin_Left;

        public virtual string RightMarginTitle { get; } =
            SharedStrings.miLayoutMenuMargin_Right;

        #endregion
    }
}
