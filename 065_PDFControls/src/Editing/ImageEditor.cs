/*
 * Replaces the picture behind an image layout element and reads its pixels back. Both SetImage
 * overloads write a new image XObject into the page's document, then UpdateImage points the
 * element at it, deletes the old image and its soft mask, and refreshes the view.
 */
using PDF.Controls.Packaging;
using System.Windows.Media.Imaging;
using PDF;

namespace PDF.Controls.Editing;

public class ImageEditor : SingleElementEditor
{
    internal ImageEditor(PageEditorView view, LayoutElement image) : base(view, image)
    {
    }

    public void SetImage(BitmapSource source, bool compress)
    {
        var id = new PdfImageXObjectWriter(View.Page.Document)
        {
            BitmapSource = source
        }.Commit();
        UpdateImage(id);
    }

    public void SetImage(string path)
    {
        var writer = new PdfImageXObjectWriter(View.Page.Document);
        // LoadImage keeps the file's JPEG bytes when it decodes as JPEG, so Commit embeds them
        // unchanged; other files are stored as converted pixels.
        writer.LoadImage(path);
        var id = writer.Commit();
        UpdateImage(id);
    }

    public BitmapSource? LoadImage()
    {
        var image = (LayoutElement as ImageLayout)!.LoadBitmap();
        if (image == null)
        {
            return null;
        }

        // Stride is four bytes per pixel with no row padding: a 100×50 image gives a 400-byte
        // stride and a 20000-byte buffer.
        var bitmap = BitmapSource.Create(image.Width, image.Height, 96.0, 96.0, System.Windows.Media.PixelFormats.Bgra32, null,
            (nint)image.Pixels, image.Height * image.Width * 4, image.Width * 4);

        return bitmap;
    }
    
    private void UpdateImage(ObjectId id)
    {
        var layout = LayoutElement as ImageLayout;
        if (id == layout!.Id)
        {
            return;
        }
        LayoutElement!.Root.RemoveClip(LayoutElement);
        var oldId = (LayoutElement as ImageLayout)!.Id;
        (LayoutElement as ImageLayout)!.SetImage(id);
        var document = View.Page.Document;
        // The mask is looked up from the old image id, so this must run before that object is
        // removed.
        var maskId = View.Page.Document.GetMaskId(oldId);
        if (maskId.IsValid())
        {
            document.RemoveObject(maskId);
        }

        document.RemoveObject(oldId);
        UpdateView();
    }
}
