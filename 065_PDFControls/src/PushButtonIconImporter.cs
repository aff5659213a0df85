/*
 * Turns an image file into a form object sized to the image's pixel width and height, and returns
 * its id through iconId. The method returns false with a default id for a null document, a blank
 * path or an image with no pixels.
 */
namespace PDF.Controls
{
    using System.Windows.Media.Imaging;

    public static class PushButtonIconImporter
    {
        public static bool Import(PDF.Document targetDocument, string path, out PDF.ObjectId iconId)
        {
            iconId = default;

            if (targetDocument is null || string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            var writer = new Packaging.PdfImageXObjectWriter(targetDocument);
            writer.LoadImage(path);

            double width = writer.BitmapSource.PixelWidth;
            double height = writer.BitmapSource.PixelHeight;

            if (width <= 0 || height <= 0)
            {
                return false;
            }

            var imageId = writer.Commit();
            var builder = PDF.FormLayoutRoot.Create(targetDocument);
            builder.BoundingBox = new PDF.Rect(new PDF.Point(0, 0), new PDF.Point(width, height));

            var imageLayout = builder.AddImage(imageId);
            // The image is drawn into the unit square, so this scales it to fill the
            // width-by-height box.
            builder.Transform(imageLayout, new PDF.Matrix(width, 0, 0, height, 0, 0));

            iconId = builder.Commit();
            return true;
        }
    }
}
