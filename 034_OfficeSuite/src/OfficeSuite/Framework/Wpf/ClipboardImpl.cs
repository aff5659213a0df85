using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace OfficeSuite.Framework.Wpf
{
    /// <summary>
    /// The system clipboard behind IClipboard.
    /// </summary>
    public class ClipboardImpl : IClipboard
    {
        private const string PngFormat = "PNG";

        public bool ContainsImage() => Clipboard.ContainsImage();

        public BitmapSource GetImage() => Clipboard.GetImage();

        /// <summary>
        /// The PNG data that the copying program left, else the bitmap encoded as BMP; null when the
        /// clipboard holds no image.
        /// </summary>
        public ImageClipboardContent GetImageRaw()
        {
            if (Clipboard.ContainsData(PngFormat) && Clipboard.GetData(PngFormat) is Stream pngStream)
            {
                var dataStream = new MemoryStream();
                pngStream.CopyTo(dataStream);
                dataStream.Position = 0;
                return new ImageClipboardContent { Format = ImageClipboardFormat.Png, DataStream = dataStream };
            }

            var image = Clipboard.ContainsImage() ? Clipboard.GetImage() : null;
            if (image == null)
            {
                return null;
            }

            var bitmapStream = new MemoryStream();
            var encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            encoder.Save(bitmapStream);
            bitmapStream.Position = 0;
            return new ImageClipboardContent { Format = ImageClipboardFormat.Bitmap, DataStream = bitmapStream };
        }

        public void SetData(string format, object data) => Clipboard.SetData(format, data);

        public TData GetData<TData>(string format) => Clipboard.GetData(format) is TData data ? data : default;

        public string GetText(TextDataFormat format) => Clipboard.GetText(format);

        public IDataObject GetDataObject() => Clipboard.GetDataObject();

        public void SetDataObject(object data, bool copy) => Clipboard.SetDataObject(data, copy);

        public void SetText(string text) => Clipboard.SetText(text);

        public bool ContainsFileDropList() => Clipboard.ContainsFileDropList();

        public IEnumerable<string> GetFileDropList() => Clipboard.GetFileDropList().Cast<string>().ToList();

        public bool ContainsText() => Clipboard.ContainsText();

        public void Clear() => Clipboard.Clear();
    }
}
