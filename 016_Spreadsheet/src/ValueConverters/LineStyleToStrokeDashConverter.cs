/*
 * Turns a packed border code into a WPF stroke dash array, so a border line is drawn in the
 * matching pattern. The code holds the weight in its hundreds and the style in the remainder;
 * styles drawn solid, and any unlisted style, yield null, which leaves the stroke unbroken.
 */
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using ExcelLibInterop;

namespace Spreadsheet.ValueConverters
{
    public class LineStyleToStrokeDashConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            DoubleCollection strokeDashArray = null;

            // A null value also yields null.
            if (value != null)
            {
                // Splits the code by integer division and remainder: for 205, the weight comes
                // from 2 and the style from 5. Value must be a boxed int.
                EBorderWeight weight = (EBorderWeight)((int)value / 100);

                switch ((EBorderStyle)((int)value % 100))
                {
                    // No dash pattern here: the result stays null.
                    case EBorderStyle.XlLineStyleNone:
                    case EBorderStyle.XlDouble:
                        break;

                    case EBorderStyle.XlContinuous:
                        // Only the hairline weight of a continuous line gets a dash, a fine 1.1
                        // on, 1.1 off pattern; other weights stay solid.
                        if (weight == EBorderWeight.XlHairline)
                        {
                            strokeDashArray = new DoubleCollection(2);
                            strokeDashArray.Add(1.1);
                            strokeDashArray.Add(1.1);
                        }
                        break;

                    // Dash lengths in a WPF dash array are multiples of the stroke thickness, so 3
                    // on and 2 off scales with the line width.
                    case EBorderStyle.XlDash:
                        {
                            strokeDashArray = new DoubleCollection(2);
                            strokeDashArray.Add(3);
                            strokeDashArray.Add(2);
                        }
                        break;

                    case EBorderStyle.XlDot:
                        {
                            strokeDashArray = new DoubleCollection(2);
                            strokeDashArray.Add(2);
                            strokeDashArray.Add(2);
                        }
                        break;

                    // Both dash-dot styles share one pattern, a long dash followed by gap, dot and
                    // gap; the thick weight uses 9, 3, 3, 3 and other weights 4, 2, 2, 2.
                    case EBorderStyle.XlDashDot:
                    case EBorderStyle.XlSlantDashDot:
                        {
                            strokeDashArray = new DoubleCollection(4);

                            if (weight == EBorderWeight.XlThick)
                            {
                                strokeDashArray.Add(9);
                                strokeDashArray.Add(3);
                                strokeDashArray.Add(3);
                                strokeDashArray.Add(3);
                            }
                            else
                            {
                                strokeDashArray.Add(4);
                                strokeDashArray.Add(2);
                                strokeDashArray.Add(2);
                                strokeDashArray.Add(2);
                            }
                        }
                        break;
                    // Like dash-dot with one more dot and gap pair, giving six entries.
                    case EBorderStyle.XlDashDotDot:
                        strokeDashArray = new DoubleCollection(6);
                        if (weight == EBorderWeight.XlThick)
                        {
                            strokeDashArray.Add(9);
                            strokeDashArray.Add(3);
                            strokeDashArray.Add(3);
                            strokeDashArray.Add(3);
                            strokeDashArray.Add(3);
                            strokeDashArray.Add(3);
                        }
                        else
                        {
                            strokeDashArray.Add(4);
                            strokeDashArray.Add(2);
                            strokeDashArray.Add(2);
                            strokeDashArray.Add(2);
                            strokeDashArray.Add(2);
                            strokeDashArray.Add(2);
                        }
                        break;
                }
            }

            return strokeDashArray;
        }

        /// <summary>
        /// Conversion runs one way only; calling back throws.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
