/*
 * Clipboard access behind an interface, covering images, text, file drop lists, arbitrary formats
 * by name, whole data objects and clearing. GetImageRaw returns an ImageClipboardContent, while
 * GetImage returns a decoded BitmapSource.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace OfficeSuite.Framework.Wpf
{
    /// <summary>
    ///     Holds methods that work with clipboard.
    /// </summary>
    public interface IClipboard
    {
        bool ContainsImage();
            
        BitmapSource GetImage();

        ImageClipboardContent GetImageRaw();

        void SetData(string format, object data);

        TData GetData<TData>(string format);

        string GetText(TextDataFormat format);

        IDataObject GetDataObject();

        void SetDataObject(object data, bool copy);

        void SetText(string text);

        bool ContainsFileDropList();

        IEnumerable<string> GetFileDropList();

        bool ContainsText();

        void Clear();
    }
}
