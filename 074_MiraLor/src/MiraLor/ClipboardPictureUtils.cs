/*
 * Saves the picture currently on the clipboard to a file and returns the MIME type of what was
 * written, or null on failure. DumpClipboardPictureToFile walks the ordered DumpActions table and
 * runs the first dump function whose clipboard format is present. Most formats are copied as raw
 * streams from the WPF data object. The enhanced metafile path instead opens the Win32 clipboard
 * directly, wraps the handle in a Metafile, and hands it to a converter before closing the
 * clipboard. Two helpers map file extensions to MIME types and MIME types to clipboard format
 * names.
 */
using Microsoft.Win32;
using QuareFen.Logging;
using QuareFen.Wpf.Utils;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using MemoryStream = System.IO.MemoryStream;
using ClipboardSafe = PDF.Controls.ClipboardSafe;

namespace MiraLor
{
    public class ClipboardPictureUtils
    {
        /// <summary>
        /// Log category for every Log.WriteRelease call in this class.
        /// </summary>
        private const string TAG = "PictureUtils";
        /// <summary>
        /// These names are the clipboard format strings passed to GetDataPresent and GetData.
        /// </summary>
        public const string PNG_CLIPBOARD_KEY = "PNG";
        public const string EMF_CLIPBOARD_KEY = "EnhancedMetafile";
        public const string BMP_CLIPBOARD_KEY = "Bitmap";
        public const string JFIF_CLIPBOARD_KEY = "JFIF";
        public const string GIF_CLIPBOARD_KEY = "GIF";
        public const string SVG_CLIPBOARD_KEY = "image/svg+xml";
        public const string IMAGE_CLIPBOARD_KEY = "DeviceIndependentBitmap";

        /// <summary>
        /// Standard Win32 clipboard format id for an enhanced metafile, used with the raw user32
        /// calls in DumpEMF.
        /// </summary>
        private const uint CF_ENHMETAFILE = 14;

        /// <summary>
        /// Called twice by MetafileToMetafile: first with a null buffer to learn the byte size,
        /// then with a buffer of that size to copy the bits.
        /// </summary>
        [DllImport("gdi32")]
        private static extern int GetEnhMetaFileBits(int hemf, int cbBuffer, byte[] lpbBuffer);

        /// <summary>
        /// OpenClipboard must succeed before GetClipboardData is used, and CloseClipboard must
        /// follow it; DumpEMF keeps that order.
        /// </summary>
        [DllImport("user32.dll", CharSet=CharSet.Auto, ExactSpelling=true)]
        private static extern bool OpenClipboard(IntPtr hWndNewOwner);
        [DllImport("user32.dll", CharSet=CharSet.Auto, ExactSpelling=true)]
        private static extern bool CloseClipboard();
        [DllImport("user32.dll", CharSet=CharSet.Auto, ExactSpelling=true)]
        private static extern IntPtr GetClipboardData(uint format);
        [DllImport("user32.dll", CharSet=CharSet.Auto, ExactSpelling=true)]
        private static extern bool IsClipboardFormatAvailable(uint format);

        /// <summary>
        /// Takes the destination path and returns the MIME type of the data written, or null when
        /// nothing usable was saved.
        /// </summary>
        private delegate string DumpFunction(string file);

        /// <summary>
        /// Order sets priority: when several formats are present, the earliest entry wins. The EMF
        /// and Bitmap entries both write PNG data.
        /// </summary>
        private static readonly (string, DumpFunction)[] DumpActions = new (string, DumpFunction)[]
        {
            (PNG_CLIPBOARD_KEY, DumpPictureAsPNG),
            (EMF_CLIPBOARD_KEY, DumpEMFasPNG),
            (BMP_CLIPBOARD_KEY, DumpPictureAsBitmap),
            (JFIF_CLIPBOARD_KEY, DumpPictureAsJPEG),
            (GIF_CLIPBOARD_KEY, DumpPictureAsGIF),
            (SVG_CLIPBOARD_KEY, DumpPictureAsSVG),
        };

        /// <summary>
        /// Lookup table for GetClipboardKeyForMime; a MIME type not listed here, such as an EMF
        /// type, has no clipboard key.
        /// </summary>
        private static readonly Dictionary<string, string> MimeTypesToClipboardKeys = new Dictionary<string, string>()
        {
            { "image/png", PNG_CLIPBOARD_KEY },
            { "image/bmp", BMP_CLIPBOARD_KEY },
            { "image/jpeg", JFIF_CLIPBOARD_KEY },
            { "image/gif", GIF_CLIPBOARD_KEY },
            { "image/svg+xml", SVG_CLIPBOARD_KEY },
        };

        /// <summary>
        /// Format names in the same priority order that DumpClipboardPictureToFile uses.
        /// </summary>
        public static IEnumerable<string> PastePictureFormats => DumpActions.Select(pa => pa.Item1);

        /// <summary>
        /// With a null key, any present format qualifies; for example, a clipboard holding both
        /// Bitmap and PNG picks PNG. If the chosen function fails, the next entry is not tried.
        /// </summary>
        public static string DumpClipboardPictureToFile(string file, string? clipboardKey = null)
        {
            (string clipboardKey, DumpFunction func) action = DumpActions.FirstOrDefault(d => HasClipboardData(d.Item1) && (d.Item1 == clipboardKey || clipboardKey == null));
            if (action.clipboardKey != null && action.func != null)
            {
                string? resultFormat = action.func(file);
                if (resultFormat != null)
                    return resultFormat;

                Log.WriteRelease(TAG, $"Could not save clipboard image with format {action.clipboardKey} to temp file: {file}");
            }
            return null;
        }

        /// <summary>
        /// Writes the clipboard metafile bytes unchanged and reports "image/x-emf".
        /// </summary>
        public static string DumpEMFasEMF(string file)
        {
            return DumpEMF(file, MetafileToMetafile);
        }

        public static string? GetMimeForFile(string? fileName)
        {
            if (fileName != null)
            {
                // Returns null for a null name, a name without an extension, or an extension that
                // maps to application/octet-stream.
                if (Path.GetExtension(fileName).Length > 0)
                {
                    string ext = Path.GetExtension(fileName);
                    // Drops the leading dot and lowercases, so "photo.PNG" gives the key "png".
                    string key = ext.Substring(1, ext.Length - 1).ToLower();

                    string mime = QuareFen.Utils.MediaTypeUtils.GetMimeTypeFromExtension(key);
                    if (mime == "application/octet-stream")
                        return null;

                    return mime;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for a null MIME type or one missing from MimeTypesToClipboardKeys.
        /// </summary>
        public static string GetClipboardKeyForMime(string mime)
        {
            if (mime == null)
                return null;

            if (!MimeTypesToClipboardKeys.TryGetValue(mime, out var key))
                return null;

            return key;
        }

        /// <summary>
        /// Both helpers fetch the current data object on each call; a null data object reads as
        /// "not present" or as null data.
        /// </summary>
        static bool HasClipboardData(string key) { return ClipboardSafe.GetDataObject()?.GetDataPresent(key) ?? false; }
        static object? GetClipboardData(string key) { return ClipboardSafe.GetDataObject()?.GetData(key); }

        static string DumpPictureAsPNG(string file) // result mime
        {
            return DumpPictureAsStream(PNG_CLIPBOARD_KEY, file, "image/png");
        }
        static string DumpPictureAsJPEG(string file) // result mime
        {
            return DumpPictureAsStream(JFIF_CLIPBOARD_KEY, file, "image/jpeg");
        }

        static string DumpPictureAsGIF(string file) // result mime
        {
            return DumpPictureAsStream(GIF_CLIPBOARD_KEY, file, "image/gif");
        }

        static string DumpPictureAsSVG(string file) // result mime
        {
            // For SVG, the clipboard format name and the MIME type are the same string.
            return DumpPictureAsStream(SVG_CLIPBOARD_KEY, file, SVG_CLIPBOARD_KEY);
        }

        /// <summary>
        /// FileMode.Create creates or truncates the destination. Any exception from opening the
        /// file or copying is logged and turns into a null result.
        /// </summary>
        static string DumpPictureAsStream(string format, string file, string mime)
        {
            try
            {
                using (var destination = File.Open(file, FileMode.Create))
                {
                    if (GetClipboardData(format) is Stream sourceObject)
                        sourceObject.CopyTo(destination);
                    return mime;
                }
            }
            catch(Exception ex)
            {
                Log.WriteRelease(TAG, $"Could not save clipboard image with format {format} as stream: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Copies the raw enhanced metafile bits to the file and returns a MIME type only when the
        /// second GetEnhMetaFileBits call reports copied bytes.
        /// </summary>
        static string MetafileToMetafile(string file, Metafile emf)
        {
            int size;
            byte[] bData;
            int njunk;
            System.IntPtr hEMFTo;
            hEMFTo = emf.GetHenhmetafile();
            size = GetEnhMetaFileBits(hEMFTo.ToInt32(), 0, null);
            bData = new byte[size];
            njunk = GetEnhMetaFileBits(hEMFTo.ToInt32(), size, bData);
            if (njunk > 0)
            {
                BinaryWriter b = new BinaryWriter(new System.IO.FileStream(file, FileMode.Create));
                b.Write(bData, 0, size);
                b.Close();
                return "image/x-emf";
            }

            return null;
        }

        /// <summary>
        /// Metafile.Save with the PNG format renders the vector metafile to a raster image; any
        /// failure is logged and yields null.
        /// </summary>
        static string MetafileToPNG(string file, Metafile emf)
        {
            try
            {
                emf.Save(file, ImageFormat.Png);
                return "image/png";
            }
            catch (Exception ex)
            {
                Log.WriteRelease(TAG, $"Could not save clipboard image metafile to as png: {ex.Message}");
                return null;
            }
        }

        static string DumpEMFasPNG(string file)
        {
            return DumpEMF(file, MetafileToPNG);
        }

        /// <summary>
        /// Returns null if the clipboard cannot be opened or holds no enhanced metafile. The
        /// converter runs while the clipboard is still open. The finally block closes the clipboard
        /// on a normal return and when the converter throws; such exceptions are not caught here.
        /// </summary>
        static string DumpEMF(string file, Func<string, Metafile, string> func)
        {
            if (OpenClipboard(IntPtr.Zero) == true)
            {
                try
                {
                    if (IsClipboardFormatAvailable(CF_ENHMETAFILE) == true)
                    {
                        // retrieve a pointer to an enhanced metafile
                        IntPtr hEmf = GetClipboardData(CF_ENHMETAFILE);
                        if (!hEmf.Equals(IntPtr.Zero))
                        {
                            // Passing false keeps disposal of the Metafile from deleting the
                            // handle, which still belongs to the clipboard.
                            using (var emf = new Metafile(hEmf, false))
                                return func(file, emf);
                        }
                    }
                }
                finally
                {
                    CloseClipboard();
                }
            }
            return null;
        }

        static string DumpPictureAsBitmap(string file) // bmp
        {
            try
            {
                using (var destination = new System.IO.FileStream(file, FileMode.Create))
                {
                    // Source and DestinationFormat must be set between BeginInit and EndInit; the
                    // conversion is set up when EndInit runs.
                    FormatConvertedBitmap newFormatedBitmapSource = new FormatConvertedBitmap();
                    newFormatedBitmapSource.BeginInit();
                    newFormatedBitmapSource.Source = System.Windows.Clipboard.GetImage();
                    // Converting to Rgb24 discards any alpha channel before encoding.
                    newFormatedBitmapSource.DestinationFormat = System.Windows.Media.PixelFormats.Rgb24;
                    newFormatedBitmapSource.EndInit();

                    // The encoder writes PNG data, and the method reports "image/png".
                    BitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(newFormatedBitmapSource));
                    encoder.Save(destination);

                    return "image/png";
                }
            }
            catch (Exception ex)
            {
                // Any failure, including in the WPF clipboard read or the encoding, is logged and
                // yields null.
                Log.WriteRelease(TAG, $"Could not save clipboard image bitmap: {ex.Message}");
                return null;
            }
        }
    }
}
