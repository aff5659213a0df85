/*
 * Inserts a bitmap as a new page. The bitmap is frozen, written as a PDF image object on a worker
 * thread, and placed on a page sized to the current page's crop box, or 700×400 in an empty
 * document. The image is centered, shrunk to fit when too large, and kept at native size
 * otherwise.
 */
using PDF;
using PDF.Controls.Documents;
using PDF.Controls.Packaging;
using System;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace PDFApp.Utils
{
    public class ImageImporter
    {
        public async Task Import(BitmapSource bitmapSource, PdfDocumentViewModel document, int pagePosition, bool extendEndingPagesRange)
        {
            // A null bitmap or document makes the import a silent no-op.
            if (bitmapSource != null && document != null)
            {
                // Freezing makes the WPF bitmap readable from the Task.Run thread in
                // InsertPicture; an unfrozen bitmap is bound to its creating thread.
                bitmapSource.Freeze();
                await this.InsertPicture(bitmapSource, document, pagePosition, extendEndingPagesRange);
            }
        }

        private async Task InsertPicture(BitmapSource source, PdfDocumentViewModel document, int pagePosition, bool extendEndingPagesRange)
        {
            PdfImageXObjectWriter imageWriter = new PdfImageXObjectWriter(document.Document);
            var id = await Task.Run(() =>
            {
                imageWriter.BitmapSource = source;
                return imageWriter.Commit();
            });
            // When the writer returns an invalid id, no page is inserted and no error is raised.
            if (id.IsValid)
            {
                FormContentLayout pageContent = this.CreateImageLayout(id, imageWriter, document);
                document.Document.Pages.InsertPage(pagePosition, pageContent, extendEndingPagesRange);
            }
        }

        private FormContentLayout CreateImageLayout(ObjectId id, PdfImageXObjectWriter imageWriter, PdfDocumentViewModel document)
        {
            var pageContent = document.Document.CreateFormContentLayout();
            var cropBox = this.CropBox(document);
            // The page's bounding box starts at the origin and takes only the crop box's width and
            // height.
            pageContent.BoundingBox = new Rect(cropBox.Width, cropBox.Height);

            Matrix imageMatrix = this.CreateImageMatrix(new Rect((float)imageWriter.BitmapSource.Width, (float)imageWriter.BitmapSource.Height), cropBox);
            pageContent.InsertImage(imageMatrix, id);
            return pageContent;
        }

        private Matrix CreateImageMatrix(Rect origin, Rect destination)
        {
            Matrix matrix;

            // PDF draws images into a unit square, so the matrix scales by the pixel size. A
            // 200×100 image on a 700×400 page stays 200×100 with offset (250,150).
            if(origin.Width < destination.Width && origin.Height < destination.Height)
            {
                matrix = new Matrix(
                    origin.Width,  0, 0, origin.Height, 
                    (destination.Width - origin.Width)/2, 
                    (destination.Height - origin.Height) / 2);
            }
            else
            {
                // Uniform downscale by the smaller factor keeps the aspect ratio. For 1400×400 on
                // 700×400, the factors are 0.5 and 1, so the image becomes 700×200 at (0,100). For
                // 500×500 the factor is min(1.4,0.8)=0.8, giving 400×400 at (150,0).
                var widthFactor = destination.Width / origin.Width;
                var heightFactor =  destination.Height / origin.Height;
                var factor = Math.Min(widthFactor, heightFactor);                

                matrix = new Matrix(
                    origin.Width * factor, 0, 0, origin.Height * factor, 
                    (destination.Width - origin.Width * factor) / 2,
                    (destination.Height - origin.Height * factor) / 2);                
            }

            return matrix;
        }

        private Rect CropBox(PdfDocumentViewModel document)
        {
            Rect cropBox = new Rect(0, 0, 700, 400);
            if (document.Document.Pages.Count > 0)
            {
                // The page size copies the crop box of the page shown now, document.CurrentPage.
                cropBox = document.Document.Pages[document.CurrentPage].CropBox;
            }
            return cropBox;
        }
    }
}
