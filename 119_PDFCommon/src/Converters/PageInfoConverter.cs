using PDF.Controls;
using PDF.Controls.Collections;
using PDFCommon.Utils;
using System;
using System.Windows.Data;

namespace PDFCommon.Converters
{
    /// <summary>
    /// This multivalue converter creates a string that contains the logical page number and the position in document
    /// Takes two parameters from the page number and the position in document.
    /// </summary>
    internal class PageInfoConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the pages collection, values[1] the zero-based page index, and optional
        /// values[2] chooses whether the logical label is shown with the position in brackets.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var pagesCollection = values[0] as PagesCollection;
            if (pagesCollection == null || pagesCollection.Count == 0)
            {
                return string.Empty;
            }
            int pageNumber = (int)values[1];
            var includeBrackets = values.Length > 2 ? (bool)values[2] : true;
            string logicalPageNumber = string.Empty;

            logicalPageNumber = PdfPageNumberParser.GetLogicalPageNumber(pageNumber);

            // Page index 4 in a 10-page document gives "5 / 10".
            string pageInDoc = string.Format("{0} / {1}", pageNumber + 1, pagesCollection.Count);
            if (!includeBrackets)
            {
                return pageInDoc;
            }
            // With brackets the result looks like "iv (5 / 10)" when the logical label is "iv".
            return logicalPageNumber + " (" + pageInDoc + ")";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
