/*
 * Turns a WPF bitmap into a PDF image XObject, adds it to a document and returns the new object
 * id. When a loaded file decodes as JPEG, its original bytes are embedded with the DCTDecode
 * filter instead of raw pixels. Otherwise Commit converts the pixels to 8-bit RGB, gray or an
 * indexed palette. For formats with alpha it first commits a second writer in soft-mask mode,
 * which emits only the alpha channel as a gray image, and links that image through SMask.
 */
using PDF;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Array = PDF.Array;

namespace PDF.Controls.Packaging;

public class PdfImageXObjectWriter
{
    private BitmapSource mBitmapSource;

    public PdfImageXObjectWriter(Document document)
    {
        Document = document;
    }

    public BitmapSource BitmapSource
    {
        get { return mBitmapSource; }
        // Any assignment here, including the one on a soft-mask writer, sends Commit down the
        // raw-pixel path, so JPEG bytes from an earlier file are never paired with a different
        // bitmap.
        set
        {
            mBitmapSource = value;
            JpegStream = null;
        }
    }

    /// <summary>
    /// Six values, a minimum and maximum for each of red, green and blue, written as the image's
    /// Decode array only for the Bgra32, Pbgra32, Bgr32 and Bgr24 formats.
    /// </summary>
    public IEnumerable<double>? Decode { get; private set; }

    public void SetDecode(double r0, double r1, double g0, double g1, double b0, double b1)
    {
        Decode =
        [
            r0, r1, g0, g1, b0, b1
        ];
    }
    public Document Document { get; protected set; }

    public bool IsSoftMask { get; set; }
    /// <summary>
    /// Holds the original JPEG file bytes set by LoadImage; when it is non-null, Commit embeds them
    /// instead of converting pixels.
    /// </summary>
    private Stream? JpegStream { get; set; }
    
    /// <summary>
    /// Tells Commit whether a separate soft mask is needed. It is true for the two 32-bit alpha
    /// formats and for indexed formats whose palette has any entry with alpha below 255. It is
    /// always false on a soft-mask writer, which keeps the mask from getting a mask of its own.
    /// </summary>
    public bool HasAlpha
    {
        get
        {
            if (IsSoftMask)
            {
                return false;
            }

            if (BitmapSource == null)
            {
                return false;
            }

            if (BitmapSource.Format == PixelFormats.Bgra32 || BitmapSource.Format == PixelFormats.Pbgra32)
            {
                return true;
            }

            if (BitmapSource.Format == PixelFormats.Indexed1 || BitmapSource.Format == PixelFormats.Indexed2 ||
                BitmapSource.Format == PixelFormats.Indexed4 || BitmapSource.Format == PixelFormats.Indexed8)
            {
                foreach (Color color in BitmapSource.Palette.Colors)
                {
                    if (color.A != 255)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    public ObjectId Commit()
    {
        var xobject = new Dictionary();
        xobject.SetNameValue("Type", "XObject");
        xobject.SetNameValue("Subtype", "Image");
        xobject.SetValue("Width", BitmapSource.PixelWidth);
        xobject.SetValue("Height", BitmapSource.PixelHeight);

        // On the JPEG path the kept file bytes become the stream unchanged, and only the color
        // space is derived from the decoded pixel format; formats other than CMYK, BGR and gray
        // throw NotSupportedException.
        if (JpegStream != null)
        {
            if (BitmapSource.Format == PixelFormats.Cmyk32)
            {
                xobject.SetNameValue("ColorSpace", "DeviceCMYK");
                // Eight values, 1 then 0 for each of the four CMYK components, so each stored
                // sample is mapped inversely when the image is drawn.
                var decode = new Array();
                decode.Append(1);
                decode.Append(0);
                decode.Append(1);
                decode.Append(0);
                decode.Append(1);
                decode.Append(0);
                decode.Append(1);
                decode.Append(0);
                xobject.SetValue("Decode", decode);
            }
            else if (BitmapSource.Format == PixelFormats.Bgr24)
            {
                xobject.SetNameValue("ColorSpace", "DeviceRGB");
            }
            else if (BitmapSource.Format == PixelFormats.Gray8)
            {
                xobject.SetNameValue("ColorSpace", "DeviceGray");
            }
            else
            {
                throw new System.NotSupportedException();
            }

            xobject.SetValue("BitsPerComponent", 8);
            xobject.SetNameValue("Filter", "DCTDecode");

            return Document.AddObject(xobject, JpegStream.AsInputStream(), false);
        }

        byte[] imageData;

        // The mask writer commits before this image's stream is built, so the mask object is added
        // to the document first and its id can go into the SMask entry.
        if (HasAlpha)
        {
            var maskId = new PdfImageXObjectWriter(Document)
            {
                BitmapSource = BitmapSource,
                IsSoftMask = true,
            }.Commit();
            xobject.SetValue("SMask", maskId);
        }

        if (BitmapSource.Format == PixelFormats.Bgra32)
        {
            var data = new byte[BitmapSource.PixelWidth * BitmapSource.PixelHeight * 4];
            BitmapSource.CopyPixels(data, BitmapSource.PixelWidth * 4, 0);

            // In mask mode only byte 3 of each BGRA pixel, the alpha, is copied, giving one gray
            // byte per pixel.
            if (IsSoftMask)
            {
                xobject.SetNameValue("ColorSpace", "DeviceGray");
                xobject.SetValue("BitsPerComponent", 8);
                imageData = new byte[BitmapSource.PixelWidth * BitmapSource.PixelHeight];

                for (int i = 0; i < BitmapSource.PixelWidth * BitmapSource.PixelHeight; ++i)
                {
                    var a = data[i * 4 + 3];
                    imageData[i] = a;
                }
            }
            else
            {
                xobject.SetNameValue("ColorSpace", "DeviceRGB");
                xobject.SetValue("BitsPerComponent", 8);
                imageData = new byte[BitmapSource.PixelWidth * BitmapSource.PixelHeight * 3];

                // WPF stores each pixel as B, G, R, A while DeviceRGB expects R, G, B, so each
                // pixel is reordered and its alpha dropped; alpha survives only through the soft
                // mask.
                for (int i = 0; i < BitmapSource.PixelWidth * BitmapSource.PixelHeight; ++i)
                {
                    var b = data[i * 4];
                    var g = data[i * 4 + 1];
                    var r = data[i * 4 + 2];
                    imageData[i * 3] = r;
                    imageData[i * 3 + 1] = g;
                    imageData[i * 3 + 2] = b;
                }
            }
        }
        else if (BitmapSource.Format == PixelFormats.Pbgra32)
        {
            var data = new byte[BitmapSource.PixelWidth * BitmapSource.PixelHeight * 4];
            BitmapSource.CopyPixels(data, BitmapSource.PixelWidth * 4, 0);

            if (IsSoftMask)
            {
                xobject.SetNameValue("ColorSpace", "DeviceGray");
                xobject.SetValue("BitsPerComponent", 8);
                imageData = new byte[BitmapSource.PixelWidth * BitmapSource.PixelHeight];

                for (int i = 0; i < BitmapSource.PixelWidth * BitmapSource.PixelHeight; ++i)
                {
                    var a = data[i * 4 + 3];
                    imageData[i] = a;
                }
            }
            else
            {
                xobject.SetNameValue("ColorSpace", "DeviceRGB");
                xobject.SetValue("BitsPerComponent", 8);
                imageData = new byte[BitmapSource.PixelWidth * BitmapSource.PixelHeight * 3];

                for (int i = 0; i < BitmapSource.PixelWidth * BitmapSource.PixelHeight; ++i)
                {
                    var b = data[i * 4];
                    var g = data[i * 4 + 1];
                    var r = data[i * 4 + 2];
                    var a = data[i * 4 + 3];
                    // Pbgra32 color is premultiplied by alpha, so alpha is divided back out: r 64
                    // at alpha 128 becomes 255 × 64 / 128 = 127. Fully transparent pixels keep
                    // their stored values, which avoids dividing by zero.
                    if (a == 0)
                    {
                        imageData[i * 3] = r;
                        imageData[i * 3 + 1] = g;
                        imageData[i * 3 + 2] = b;
                    }
                    else
                    {
                        imageData[i * 3] = (byte)(255 * r / a);
                        imageData[i * 3 + 1] = (byte)(255 * g / a);
                        imageData[i * 3 + 2] = (byte)(255 * b / a);
                    }
                }
            }
        }
        else if (BitmapSource.Format == PixelFormats.Bgr32)
        {
            var data = new byte[BitmapSource.PixelWidth * BitmapSource.PixelHeight * 4];
            BitmapSource.CopyPixels(data, BitmapSource.PixelWidth * 4, 0);

            xobject.SetNameValue("ColorSpace", "DeviceRGB");
            xobject.SetValue("BitsPerComponent", 8);
            imageData = new byte[BitmapSource.PixelWidth * BitmapSource.PixelHeight * 3];

            for (int i = 0; i < BitmapSource.PixelWidth * BitmapSource.PixelHeight; ++i)
            {
                var b = data[i * 4];
                var g = data[i * 4 + 1];
                var r = data[i * 4 + 2];
                imageData[i * 3] = r;
                imageData[i * 3 + 1] = g;
                imageData[i * 3 + 2] = b;
            }
        }
        else if (BitmapSource.Format == PixelFormats.Bgr24)
        {
            var data = new byte[BitmapSource.PixelWidth * BitmapSource.PixelHeight * 3];
            BitmapSource.CopyPixels(data, BitmapSource.PixelWidth * 3, 0);

            xobject.SetNameValue("ColorSpace", "DeviceRGB");
            xobject.SetValue("BitsPerComponent", 8);
            imageData = new byte[BitmapSource.PixelWidth * BitmapSource.PixelHeight * 3];

            for (int i = 0; i < BitmapSource.PixelWidth * BitmapSource.PixelHeight; ++i)
            {
                var b = data[i * 3];
                var g = data[i * 3 + 1];
                var r = data[i * 3 + 2];
                imageData[i * 3] = r;
                imageData[i * 3 + 1] = g;
                imageData[i * 3 + 2] = b;
            }
        }
        else if (BitmapSource.Format == PixelFormats.Indexed8)
        {
            // Indexed formats keep their packed palette indices; SetIndexedColorHeader writes the
            // color space and returns the bytes, or the alpha plane in mask mode.
            imageData = SetIndexedColorHeader(xobject, 8);
        }
        else if (BitmapSource.Format == PixelFormats.Gray8)
        {
            imageData = new byte[BitmapSource.PixelWidth * BitmapSource.PixelHeight];
            BitmapSource.CopyPixels(imageData, BitmapSource.PixelWidth, 0);

            xobject.SetNameValue("ColorSpace", "DeviceGray");
            xobject.SetValue("BitsPerComponent", 8);
        }
        else if (BitmapSource.Format == PixelFormats.Indexed1)
        {
            imageData = SetIndexedColorHeader(xobject, 1);
        }
        else if (BitmapSource.Format == PixelFormats.Indexed2)
        {
            imageData = SetIndexedColorHeader(xobject, 2);
        }
        else if (BitmapSource.Format == PixelFormats.Indexed4)
        {
            imageData = SetIndexedColorHeader(xobject, 4);
        }
        else
        {
            // Formats not listed above, such as Cmyk32 raw pixels or 16-bit formats, stop the
            // commit with NotImplementedException.
            throw new NotImplementedException("Unsupported pixel format: " + BitmapSource.Format.ToString());
        }

        // Decode is written only for the four formats converted to RGB in the branches above;
        // Gray8 and indexed images never get it.
        if (Decode != null && (BitmapSource.Format == PixelFormats.Bgra32 || BitmapSource.Format == PixelFormats.Pbgra32 ||
                               BitmapSource.Format == PixelFormats.Bgr32 || BitmapSource.Format == PixelFormats.Bgr24))
        {
            var decodeArray = new Array();
            foreach (var v in Decode)
            {
                decodeArray.Append(v);
            }
            xobject.SetValue("Decode", decodeArray);
        }
        
        return Document.AddObject(xobject, imageData, true);
    }
    
    /// <summary>
    /// Fills header with the color space and bit depth for an indexed bitmap with bps bits per
    /// sample, and returns the stream data: the packed index bytes as they are, or in mask mode one
    /// alpha byte per pixel looked up through the palette.
    /// </summary>
    private byte[] SetIndexedColorHeader(Dictionary header, int bps)
    {
        // Rows are padded to whole bytes, as PDF image data requires: width 10 at 1 bit per pixel
        // gives (10 + 7) / 8 = 2 bytes per row.
        var sourceLength = (BitmapSource.PixelWidth * bps + 7) / 8;
        var imageData = new byte[sourceLength * BitmapSource.PixelHeight];
        BitmapSource.CopyPixels(imageData, sourceLength, 0);

        if (IsSoftMask)
        {
            header.SetNameValue("ColorSpace", "DeviceGray");
            header.SetValue("BitsPerComponent", 8);
            var alpha = new byte[BitmapSource.PixelWidth * BitmapSource.PixelHeight];
            var mask = (byte)((1 << bps) - 1);

            for (int y = 0; y < BitmapSource.PixelHeight; ++y)
            {
                // bitoffset tracks where the current pixel starts within its byte and resets each
                // row, since every row begins on a byte boundary.
                var bitoffset = 0;
                for (int x = 0; x < BitmapSource.PixelWidth; ++x)
                {
                    // Worked case at bps 2 and x 5: byte 5 × 2 / 8 = 1, bitoffset 2, shift 8 − 2 −
                    // 2 = 4 and mask 3, so bits 5–4 of the row's second byte hold the index, with
                    // pixels packed from the high bits down.
                    var paletteIndex = imageData[sourceLength * y + x * bps / 8];
                    paletteIndex >>= 8 - bps - bitoffset;
                    paletteIndex &= mask;
                    bitoffset += bps;
                    bitoffset &= 7;
                    alpha[y * BitmapSource.PixelWidth + x] = BitmapSource.Palette.Colors[paletteIndex].A;
                }
            }

            return alpha;
        }
        else
        {
            // Builds [/Indexed /DeviceRGB hival lookup], where hival is the palette size minus one
            // and the lookup holds three bytes per entry; palette alpha is not kept here.
            var colorSpace = new Array();
            colorSpace.AppendName("Indexed");

            colorSpace.AppendName("DeviceRGB");
            colorSpace.Append(BitmapSource.Palette.Colors.Count - 1);
            var palette = new byte[BitmapSource.Palette.Colors.Count * 3];
            var i = 0;
            foreach (var c in BitmapSource.Palette.Colors)
            {
                palette[i * 3] = c.R;
                palette[i * 3 + 1] = c.G;
                palette[i * 3 + 2] = c.B;
                ++i;
            }
            colorSpace.Append(palette);

            header.SetValue("ColorSpace", colorSpace);
            header.SetValue("BitsPerComponent", bps);
            return imageData;
        }
    }

    public void LoadImage(string path)
    {
        try
        {
            // A JPEG decode is tried first; any exception from opening or decoding falls back to
            // loading the path as a URI through BitmapImage.
            using var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            var jpeg = new JpegBitmapDecoder(
                file, BitmapCreateOptions.PreservePixelFormat,
                BitmapCacheOption.OnLoad);
            // BitmapSource is assigned before JpegStream because its setter clears JpegStream;
            // swapping the two lines would lose the JPEG bytes.
            BitmapSource = jpeg.Frames[0];
            // The file is read a second time into memory so the embedded stream starts at byte zero,
            // independent of the decoder's stream.
            JpegStream = new MemoryStream(File.ReadAllBytes(path));
        }
        catch (System.Exception)
        {
            // Writes the field directly and skips the setter; JpegStream is then cleared
            // explicitly so that Commit converts pixels.
            mBitmapSource = new BitmapImage(new Uri(path));
            JpegStream = null;
        }
    }
}
