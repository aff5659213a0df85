using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PDF.Controls
{
    public static class ClipboardUtils
    {
        public static BitmapSource GetImage()
        {
            IDataObject dataObject = ClipboardSafe.GetDataObject();

            // The PNG format is preferred because it keeps alpha; otherwise the standard bitmap is
            // used and converted.
            if (dataObject == null || !dataObject.GetDataPresent("PNG"))
            {
                BitmapSource image = ClipboardSafe.GetImage();
                if (image == null)
                    return null;

                /*
                 * Adobe Acrobat supports 32 bit WPF images as clippboard pasting data.
                 * We need to convert to Bgr32 to have compatibility in both directions.
                 */
                var converted = new FormatConvertedBitmap();

                // BitmapSource objects like FormatConvertedBitmap can only have their properties
                // changed within a BeginInit/EndInit block.
                converted.BeginInit();

                // Use the BitmapSource object defined above as the source for this image.
                converted.Source = image;

                // Change the DestinationFormat to the destination pixel format.
                converted.DestinationFormat = PixelFormats.Bgr32;

                converted.EndInit();

                return converted;
            }

            try
            {
                var pngDataObj = dataObject.GetData("PNG");

                // Only a MemoryStream payload is decoded; any other representation gives null.
                if (!(pngDataObj is MemoryStream pngStream))
                    return null;

                // The stream may already have been read, so it is rewound before decoding.
                pngStream.Position = 0;

                // OnLoad reads the whole image now, so the result does not depend on the stream
                // staying open.
                return new PngBitmapDecoder(pngStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames[0];
            }
            catch
            {
                return null;
            }
        }

        public static bool ContainsImage()
        {
            IDataObject dataObject = ClipboardSafe.GetDataObject();

            // With no data object the direct image check is used; it also returns false on errors.
            if (dataObject == null)
                return ClipboardSafe.ContainsImage();

            if (dataObject.GetDataPresent("PNG"))
                return true;

            return ClipboardSafe.ContainsImage();
        }

        /// <summary>
        /// Extracts an HTML fragment from raw clipboard data formatted with Windows HTML Clipboard Format.
        /// Parses "StartHTML:" and "EndHTML:" offset markers from the header and returns the substring.
        /// Returns null if a marker is missing or the start offset is out of range.
        /// </summary>
        public static string ExtractHtmlFromClipboardData(string htmlDataString)
        {
            // This code reads a HTML fragment from the system clipboard data, which includes the HTML fragment and a section with
            // information about the layout of that fragment.
            // The online documentation at http://msdn.microsoft.com/en-us/library/aa767917.aspx explains the format.  (And, yes, there 
            // is a typo in the online text: The correct tag is EndHTML, not HTMLEnd.)

            int startHtml = htmlDataString.IndexOf("StartHTML:");
            // The header gives byte offsets, so they are used as indexes into the UTF-8 bytes of
            // the data.
            if (startHtml < 0)
                return null;

            startHtml = GetIntAt(htmlDataString, startHtml + "StartHTML:".Length);
            // A start offset past the end would make GetString throw, so null is returned instead.
            byte[] htmlBytes = Encoding.UTF8.GetBytes(htmlDataString);
            if (startHtml < 0 || startHtml > htmlBytes.Length)
                return null;

            int endHtml = htmlDataString.IndexOf("EndHTML:");
            if (endHtml < 0)
                return null;

            endHtml = GetIntAt(htmlDataString, endHtml + "EndHTML:".Length);
            // EndHTML is clamped to the data length; for example, EndHTML 900 on 850 bytes of data
            // takes text up to 850.
            if (endHtml > htmlBytes.Length)
                endHtml = htmlBytes.Length;

            return Encoding.UTF8.GetString(htmlBytes, startHtml, endHtml - startHtml);
        }

        /// <summary>
        /// Reads the decimal number that follows a header marker up to the next carriage return;
        /// int.Parse throws on a malformed value.
        /// </summary>
        private static int GetIntAt(string str, int startIndex)
        {
            int index = str.IndexOf("\r", startIndex);
            return int.Parse(str.Substring(startIndex, index - startIndex));
        }
    }
}
