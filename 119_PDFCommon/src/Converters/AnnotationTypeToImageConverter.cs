/*
 * Value converter that maps an annotation's System.Type to an icon for that kind of annotation.
 * Convert compares the incoming type against each supported annotation class in turn and loads the
 * matching PNG by name through DpiAwareImageTools. Any value that is not a Type, or a type not in
 * the list, gives null.
 */
using MiraLor;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace PDFCommon.Converters
{
    /// <summary>
    /// Convert an Annotation type to an image, very useful for XAML creating not duplicating the same code in code behind
    /// </summary>
    public sealed class AnnotationTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a Type value is handled; for any other object the as-cast gives null, and the
            // method falls through to return null.
            System.Type typeValue = value as Type;
            if (typeValue != null)
            {
                // IsEquivalentTo compares whole types, so a subclass of one of these annotation
                // classes matches no branch and gets no image.
                if (typeValue.IsEquivalentTo(typeof(PDF.TextAnnotation)))
                {
                    return GetImage("InsertComment");
                }
                else if (typeValue.IsEquivalentTo(typeof(PDF.SquareAnnotation)))
                {
                    return GetImage("DrawRectangle");
                }
                else if (typeValue.IsEquivalentTo(typeof(PDF.CircleAnnotation)))
                {
                    return GetImage("DrawEllipse");
                }
                else if (typeValue.IsEquivalentTo(typeof(PDF.LineAnnotation)))
                {
                    return GetImage("DrawLine");
                }
                else if (typeValue.IsEquivalentTo(typeof(PDF.HighlightAnnotation)))
                {
                    return GetImage("Highlight");
                }
                else if (typeValue.IsEquivalentTo(typeof(PDF.UnderlineAnnotation)))
                {
                    return GetImage("Underline");
                }
                else if (typeValue.IsEquivalentTo(typeof(PDF.StrikeOutAnnotation)))
                {
                    return GetImage("Strikethrough");
                }
                else if (typeValue.IsEquivalentTo(typeof(PDF.StampAnnotation)))
                {
                    return GetImage("InsertStamp");
                }
                else if (typeValue.IsEquivalentTo(typeof(PDF.InkAnnotation)))
                {
                    return GetImage("FreeDraw");
                }
                else if (typeValue.IsEquivalentTo(typeof(PDF.FileAttachmentAnnotation)))
                {
                    return GetImage("Attachment");
                }
                else if (typeValue.IsEquivalentTo(typeof(PDF.FreeTextAnnotation)))
                {
                    return GetImage("CommentText");
                }
            }

            return null;
        }

        /// <summary>
        /// Loads the named icon with the png extension through DpiAwareImageTools; a new load is
        /// requested on every call, since nothing is cached here.
        /// </summary>
        private static BitmapImage GetImage(string imageName)
        {
            return DpiAwareImageTools.LoadImage(imageName, "png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
