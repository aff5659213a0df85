/*
 * Picks the icon for an annotation kind. The bound value is a System.Type, not an annotation
 * instance. Each listed annotation type is mapped to the name of a PDFActionService member through
 * nameof. That name is then used as the png image name passed to DpiAwareImageTools.LoadImage, so
 * each annotation shares its icon with the matching action. Any other value gives a null image.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using MiraLor;
using PDF;
using MiraLor.ThreadSafeObservableCollections;
using Microsoft.Practices.Unity;
using OfficeSuite;

namespace PDFApp.Converters
{
  public class AnnotationTypeToImageConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // The `as` cast turns any non-Type value, including null, into null, so such input falls
      // through to the null result.
      Type type = value as Type;

      if (type != null)
      {
        // IsEquivalentTo matches only the same type, not a subclass. A type derived from one of
        // these annotation classes therefore gets no icon unless it is listed itself.
        if (type.IsEquivalentTo(typeof(TextAnnotation)))
        {
          return GetImage(nameof(PDFActionService.InsertNote));
        }
        else if (type.IsEquivalentTo(typeof(SquareAnnotation)))
        {
          return GetImage(nameof(PDFActionService.DrawRectangle));
        }
        else if (type.IsEquivalentTo(typeof(CircleAnnotation)))
        {
          return GetImage(nameof(PDFActionService.DrawEllipse));
        }
        else if (type.IsEquivalentTo(typeof(LineAnnotation)))
        {
          return GetImage(nameof(PDFActionService.DrawLine));
        }
        else if (type.IsEquivalentTo(typeof(HighlightAnnotation)))
        {
          return GetImage(nameof(PDFActionService.Highlight));
        }
        else if (type.IsEquivalentTo(typeof(UnderlineAnnotation)))
        {
          return GetImage(nameof(PDFActionService.Underline));
        }
        else if (type.IsEquivalentTo(typeof(StrikeOutAnnotation)))
        {
          return GetImage(nameof(PDFActionService.Strikethrough));
        }
        else if (type.IsEquivalentTo(typeof(StampAnnotation)))
        {
          return GetImage(nameof(PDFActionService.InsertStamp));
        }
        else if (type.IsEquivalentTo(typeof(InkAnnotation)))
        {
          return GetImage(nameof(PDFActionService.FreeDraw));
        }
        else if (type.IsEquivalentTo(typeof(FileAttachmentAnnotation)))
        {
          return GetImage(nameof(PDFActionService.Attachment));
        }
      }

      // Reached for a null or non-Type value and for any annotation type missing from the chain
      // above.
      return null;
    }

    /// <summary>
    /// Every icon is loaded as a png. The action name is the image name.
    /// </summary>
    private static BitmapImage GetImage(string imageName)
    {
      return DpiAwareImageTools.LoadImage(imageName, "png");
    }

    /// <summary>
    /// One-way only; there is no way back from an image to a type.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
