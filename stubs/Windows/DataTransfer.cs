// Stand-in for the Windows Runtime's sharing API (Windows.ApplicationModel.DataTransfer) and the storage file that it
// shares (Windows.Storage): the operating system's share sheet is not rebuilt. This process has none, so asking a
// window for it fails, as on a Windows without the share contract; the packages themselves are built for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using global::Windows.Foundation;

namespace Windows.Storage
{
    public interface IStorageItem
    {
        string Name { get; }

        string Path { get; }
    }

    public sealed class StorageFile : IStorageItem
    {
        private StorageFile(string path)
        {
            Path = path;
            Name = global::System.IO.Path.GetFileName(path);
        }

        public string Name { get; }

        public string Path { get; }

        /// <summary>The file's content, read from its path.</summary>
        public IAsyncOperation<global::Windows.Storage.Streams.IRandomAccessStreamWithContentType> OpenReadAsync() =>
            new TaskAsyncOperation<global::Windows.Storage.Streams.IRandomAccessStreamWithContentType>(
                Task.FromResult<global::Windows.Storage.Streams.IRandomAccessStreamWithContentType>(
                    new global::System.IO.WindowsRuntimeStreamExtensions.InputStreamOverStream(File.OpenRead(Path))));

        public static IAsyncOperation<StorageFile> GetFileFromPathAsync(string path) =>
            new TaskAsyncOperation<StorageFile>(File.Exists(path)
                ? Task.FromResult(new StorageFile(path))
                : Task.FromException<StorageFile>(new FileNotFoundException("The file was not found.", path)));
    }
}

namespace Windows.ApplicationModel.DataTransfer
{
    using global::Windows.Storage;

    public sealed class DataPackagePropertySet
    {
        public string Title { get; set; }

        public string Description { get; set; }
    }

    public sealed class DataPackage
    {
        private Uri uri;
        private List<IStorageItem> storageItems = new List<IStorageItem>();

        public DataPackagePropertySet Properties { get; } = new DataPackagePropertySet();

        public void SetUri(Uri value) => uri = value;

        public void SetStorageItems(IEnumerable<IStorageItem> value) => storageItems = new List<IStorageItem>(value);
    }

    public sealed class DataRequest
    {
        public DataPackage Data { get; set; }
    }

    public sealed class DataRequestedEventArgs
    {
        public DataRequest Request { get; } = new DataRequest();
    }

    public sealed class DataTransferManager
    {
        private DataTransferManager()
        {
        }

        public event TypedEventHandler<DataTransferManager, DataRequestedEventArgs> DataRequested;
    }

    public static class DataTransferManagerInterop
    {
        public static DataTransferManager GetForWindow(IntPtr appWindow) => throw new NotSupportedException("This system has no share sheet.");

        public static void ShowShareUIForWindow(IntPtr appWindow) => throw new NotSupportedException("This system has no share sheet.");
    }

    public static partial class HtmlFormatHelper
    {
        /// <summary>
        /// The fragment in the clipboard's HTML format: a header of byte offsets (UTF-8) and the fragment in a document.
        /// </summary>
        public static string CreateHtmlFormat(string htmlFragment)
        {
            const string header = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";
            const string prefix = "<html><body><!--StartFragment-->", suffix = "<!--EndFragment--></body></html>";
            int headerLength = string.Format(header, 0, 0, 0, 0).Length;
            int fragmentStart = headerLength + prefix.Length;
            int fragmentEnd = fragmentStart + Encoding.UTF8.GetByteCount(htmlFragment);
            return string.Format(header, headerLength, fragmentEnd + suffix.Length, fragmentStart, fragmentEnd) + prefix + htmlFragment + suffix;
        }
    }
}
