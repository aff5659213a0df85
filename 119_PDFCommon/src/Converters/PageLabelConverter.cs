using OfficeSuite.Localization;
using PDF;
using PDF.Controls.Annotations;
using PDF.Controls.Collections;
using PDFCommon.Utils;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PDFCommon.Converters
{
    /// <summary>
    /// This multi value converter creates a string containing the page number.
    /// Takes three parameter the LogicalPages from <see cref="PagesCollection"/>, page number
    /// and a bool if to return a label or a number.
    /// The bool defaults to returning the logical page labels.
    /// We don't just return an empty string in case there
    /// are no page labels since putting logical number 0/1 is incorrect,
    /// as we have no page labels yet and the value height
    /// is too small to be properly visible on the comboboxes.
    /// </summary>
    internal class PageLabelConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[1] may be either a page ObjectId or a zero-based page index.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string pageText;

            try
            {
                //warranty not null
                if (!(values[0] is PagesCollection pagesCollection) || pagesCollection.Count == 0 || values[1] == DependencyProperty.UnsetValue)
                {
                    return string.Empty;
                }

                var parameterAsString = parameter as string;
                bool isFileAttachmentView = parameterAsString != null && parameterAsString.Equals("FileAttachmentView");

                int pageNumber;
                if (values[1] is ObjectId objectId)
                {
                    // In the file attachment view an invalid page id marks an attachment stored at
                    // document level, not on a page.
                    if (isFileAttachmentView && !objectId.IsValid)
                    { // Doc Level attachment
                        return LocalizersRegistry.Localize("DocumentLevelAttachmentPage");
                    }
                    pageNumber = pagesCollection.GetPageNumber((ObjectId)values[1]);
                }
                else
                {
                    pageNumber = (int)values[1];
                }

                // A missing third value means the logical label is returned; false gives the
                // one-based physical number, so index 4 becomes "5".
                var includeBrackets = values.Length > 2 ? (bool)values[2] : true;

                return includeBrackets
                    ? PdfPageNumberParser.GetLogicalPageNumber(pageNumber)
                    : string.Format("{0}", pageNumber + 1);
            }
            catch (Exception)
            {
                pageText = string.Empty;
            }

            return pageText;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
