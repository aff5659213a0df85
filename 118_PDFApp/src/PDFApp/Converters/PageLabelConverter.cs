using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PDF;
using PDF.Controls.Collections;

namespace PDFApp.Converters
{
  /// <summary>
  /// Shows either the page label or the one-based page number for a page. The page is given as an
  /// ObjectId, which is resolved through GetPageNumber, or as a plain int index.
  /// </summary>
  internal class PageLabelConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      PagesCollection pages = values[0] as PagesCollection;
      // An unset second binding is checked here, so the int cast below never sees UnsetValue.
      if (pages == null || pages.Count == 0 || values[1] == DependencyProperty.UnsetValue)
      {
        return string.Empty;
      }

      int index;
      if (values[1] is ObjectId pageId)
      {
        index = pages.GetPageNumber(pageId);
      }
      else
      {
        index = (int)values[1];
      }
      bool withLabel = values.Length > 2 ? (bool)values[2] : true;

      // A null label becomes an empty string. Without the label, index 4 gives "5".
      return withLabel ? pages.PageLabel(index) ?? "" : string.Format("{0}", index + 1);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
