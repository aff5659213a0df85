/*
 * Holds a zoom value, and ToString formats it with WPF's ZoomPercentageConverter in the current UI
 * culture.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Documents;


namespace PDFCommon
{
    public class ZoomLevel
    {
        private double mValue;
        public double Value
        {
            get => this.mValue;
            set => this.mValue = value;
        }

        public override string ToString()
        {
            var zoomConverter = new ZoomPercentageConverter();
            return (string)zoomConverter.Convert(this.Value,
                typeof(string), null, CultureInfo.CurrentUICulture);
        }
    }
}
