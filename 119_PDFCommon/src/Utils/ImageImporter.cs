/*
 * Turns images, from a file path or an in-memory bitmap, into PDF image objects and inserts each
 * as a new page. Decoding and committing the image run on a thread pool task, with the bitmap
 * frozen so it can be read from other threads. Page layout and insertion happen after the await. A
 * page is added only when Commit returns a valid object id. Layouts either fit the image into the
 * current page's crop box or size the page from the image's pixel count and DPI.
 */
using PDF;
using PDF.Controls;
using PDF.Controls.Packaging;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PDFCommon.Utils
{
    public class ImageImporter
    {
        public async Task Import(string path, Document document)
        {
            // This overload always inserts at page 0 with a DPI-aware layout and then calls
            // PushState on the document.
            var imageWriter = new PdfImageXObjectWriter(document);
            var id = await Task.Run(() =>
            {
                imageWriter.LoadImage(path);
                imageWriter.BitmapSource.Freeze();
                return imageWriter.Commit();
            });
            if (id.IsValid())
            {
                var layout = CreateDPIAwareImageLayout(id, imageWriter, document);
                document.InsertPage(0, layout, true);
                document.PushState();
            }
        }

        public async Task Import(BitmapSource bitmapSource, PagedDocument document, int currentPage, int pagePosition, bool extendEndingPagesRange, bool isDPIAwareImage = false, double recommendedDpiX = 0, double recommendedDpiY = 0)
        {
            // A null bitmap or document is ignored, and nothing is inserted.
            if (bitmapSource != null && document != null)
            {
                bitmapSource.Freeze();
                await InsertPicture(bitmapSource, document, currentPage, pagePosition, extendEndingPagesRange, isDPIAwareImage, recommendedDpiX, recommendedDpiY);
            }
        }

        async Task InsertPicture(BitmapSource source, PagedDocument document, int currentPage, int pagePosition, bool extendEndingPagesRange, bool isDPIAwareImage, double recommendedDpiX, double recommendedDpiY)
        {
            var imageWriter = new PdfImageXObjectWriter(document.Document);
            var id = await Task.Run(() =>
            {
                imageWriter.BitmapSource = source;
                return imageWriter.Commit();
            });

            if (id.IsValid())
            {
                // isDPIAwareImage chooses between sizing the page from the image's DPI and fitting
                // the image to the current page's crop box.
                var layout = isDPIAwareImage ? CreateDPIAwareImageLayout(id, imageWriter, document, recommendedDpiX, recommendedDpiY) : CreateImageLayout(id, imageWriter, document, currentPage);
                document.Pages.InsertPage(pagePosition, layout, extendEndingPagesRange);
            }
        }

        public async Task Import(string path, PagedDocument document, int currentPage, int pagePosition, bool extendEndingPagesRange, bool isDPIAwareImage = false, double recommendedDpiX = 0, double recommendedDpiY = 0)
        {
            var imageWriter = new PdfImageXObjectWriter(document.Document);
            var id = await Task.Run(() =>
            {
                imageWriter.LoadImage(path);
                imageWriter.BitmapSource.Freeze();
                return imageWriter.Commit();
            });

            if (id.IsValid())
            {
                var layout = isDPIAwareImage ? CreateDPIAwareImageLayout(id, imageWriter, document, recommendedDpiX, recommendedDpiY) : CreateImageLayout(id, imageWriter, document, currentPage);
                document.Pages.InsertPage(pagePosition, layout, extendEndingPagesRange);
            }
        }

        FormContentLayout CreateImageLayout(ObjectId id, PdfImageXObjectWriter imageWriter, PagedDocument document, int currentPage)
        {
            // The page box takes the width and height of the current page's crop box, and the
            // image is fitted and centred inside it.
            var layout = document.CreateFormContentLayout();

            var origin = CropBox(document, currentPage);
            layout.BoundingBox = new Rect(origin.Width, origin.Height);

            var image_matrix = CreateImageMatrix(new Rect((float)imageWriter.BitmapSource.Width, (float)imageWriter.BitmapSource.Height), origin);

            var image = layout.AddImage(id);
            layout.Transform(image, image_matrix);
            return layout;
        }

        FormContentLayout CreateDPIAwareImageLayout(ObjectId id, PdfImageXObjectWriter imageWriter, Document document)
        {
            var layout = FormContentLayout.Create(document);

            return CreateDPIAwareImageLayout(id, imageWriter, layout);
        }

        FormContentLayout CreateDPIAwareImageLayout(ObjectId id, PdfImageXObjectWriter imageWriter, PagedDocument document, double recommendedDpiX = 0, double recommendedDpiY = 0)
        {
            var layout = document.CreateFormContentLayout();

            return CreateDPIAwareImageLayout(id, imageWriter, layout, recommendedDpiX, recommendedDpiY);
        }

        FormContentLayout CreateDPIAwareImageLayout(ObjectId id, PdfImageXObjectWriter imageWriter, FormContentLayout layout, double recommendedDpiX = 0, double recommendedDpiY = 0)
        {
            // A recommended DPI above zero overrides the bitmap's own DPI on that axis.
            double dpiX = recommendedDpiX > 0 ? recommendedDpiX : imageWriter.BitmapSource.DpiX;
            double dpiY = recommendedDpiY > 0 ? recommendedDpiY : imageWriter.BitmapSource.DpiY;

            // Converts pixels to PDF points at 72 per inch; for example, 600 pixels at 300 DPI
            // give 600 / 300 * 72 = 144 points.
            Rect bounds = new Rect(imageWriter.BitmapSource.PixelWidth / dpiX * 72, imageWriter.BitmapSource.PixelHeight / dpiY * 72);

            layout.BoundingBox = bounds;

            // With equal origin and destination the ratio is 1 and the offsets are 0, so the image
            // fills the box exactly.
            Matrix imageMatrix = CreateImageMatrix(bounds, bounds);

            var image = layout.AddImage(id);
            layout.Transform(image, imageMatrix);

            return layout;
        }

        Matrix CreateImageMatrix(Rect origin, Rect destination)
        {
            Matrix imageMatrix;

            // PDF draws an image into a unit square, so the matrix scale entries are the drawn
            // width and height. An image smaller on both axes keeps its size and is centred: 100
            // by 50 in a 200 by 200 box gives offsets 50 and 75.
            if (origin.Width < destination.Width &&
               origin.Height < destination.Height)
            {
                imageMatrix = new Matrix(origin.Width, 0, 0, origin.Height, (destination.Width - origin.Width) / 2, (destination.Height - origin.Height) / 2);
            }
            else
            {
                double yRatio = destination.Width / origin.Width;
                double xRatio = destination.Height / origin.Height;

                // The smaller ratio scales both axes and keeps the aspect ratio; 1000 by 500 in a
                // 500 by 500 box gives ratio 0.5, a size of 500 by 250 and a vertical offset of
                // 125.
                double ratio = System.Math.Min(yRatio, xRatio);

                imageMatrix = new Matrix(origin.Width * ratio, 0, 0, origin.Height * ratio, (destination.Width - origin.Width * ratio) / 2, (destination.Height - origin.Height * ratio) / 2);
            }

            return imageMatrix;
        }

        Rect CropBox(PagedDocument document, int currentPage)
        {
            // With no pages the default 700 by 400 box is used; otherwise currentPage must be a
            // valid page index.
            var value = new Rect(0, 0, 700, 400);

            if (document.Pages.Count > 0)
            {
                value = document.Pages[currentPage].CropBox;
            }
            return value;
        }
    }
}
