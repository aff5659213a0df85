/*
 * Builds the page position text from the pages collection and a zero-based index. An optional
 * third value turns the page label on or off, and the label is on when that value is absent. For
 * index 0 of 12 pages the text is "1 / 12", or "<label> (1 / 12)" with the label.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Microsoft.Practices.Unity;
using OfficeSuite;
using PDF;
using PDF.Controls;
using PDF.Controls.Collections;
using PDFApp.Controls.PagesList;
using PDFApp.ViewModels;

namespace PDFApp.Converters
{
  internal class PageInfoConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      PagesCollection pages = values[0] as PagesCollection;
      // A null or empty collection gives empty text before the index is read.
      if (pages == null || pages.Count == 0)
      {
        return string.Empty;
      }

      int index = (int)values[1];
      bool withLabel = values.Length > 2 ? (bool)values[2] : true;

      string retVal = string.Format("{0} / {1}", index + 1, pages.Count);
      return withLabel ? (pages.PageLabel(index) + " (" + retVal + ")") : retVal;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
