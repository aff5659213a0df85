using System;
using System.Text;
using System.Windows.Documents;

namespace PDFApp
{
    /// <summary>
    /// Defines a level of zoom at which to display pages
    /// in a document viewer.
    /// </summary>
    public class ZoomLevel
    {
        /// <summary>
        /// Raw zoom value as passed to ZoomPercentageConverter.
        /// </summary>
        private double mValue;
        /// <summary>
        /// The level of zoom.
        /// </summary>
        public double Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        /// <summary>
        /// A string representation of the zoom level in
        /// the current culture format, e.g. "63%".
        /// </summary>
        public override string ToString()
        {
            ZoomPercentageConverter zoomConverter = new ZoomPercentageConverter();
            // Formatting follows CurrentUICulture rather than CurrentCulture, so the percent text
            // matches the interface language. The cast assumes the converter returns a string when
            // asked for typeof(string).
            return (string)zoomConverter.Convert(Value, typeof(string), null,
                System.Globalization.CultureInfo.CurrentUICulture);
        }
    }
}
