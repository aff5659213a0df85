// Stand-in for the Windows Runtime's share-target API (Windows.ApplicationModel.Activation, DataTransfer and its
// ShareTarget): the suite's calls only. The operating system's share contract is not rebuilt: whoever shares makes the
// activation with the data it shares, and the reports that the target makes to the system go nowhere.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using global::Windows.ApplicationModel.DataTransfer.ShareTarget;
using global::Windows.Foundation;
using global::Windows.Storage;

namespace Windows.ApplicationModel.Activation
{
    public sealed class ShareTargetActivatedEventArgs
    {
        public ShareTargetActivatedEventArgs(ShareOperation shareOperation) => ShareOperation = shareOperation;

        public ShareOperation ShareOperation { get; }
    }
}

namespace Windows.ApplicationModel.DataTransfer.ShareTarget
{
    public sealed class ShareOperation
    {
        public ShareOperation(DataPackageView data) => Data = data;

        public DataPackageView Data { get; }

        public void ReportStarted()
        {
        }

        public void ReportDataRetrieved()
        {
        }

        public void ReportCompleted()
        {
        }

        public void ReportError(string value)
        {
        }
    }
}

namespace Windows.ApplicationModel.DataTransfer
{
    public static class StandardDataFormats
    {
        public static string Text => "Text";

        public static string Html => "HTML Format";

        public static string WebLink => "UniformResourceLocatorW";

        public static string Uri => "UniformResourceLocatorW";

        public static string StorageItems => "Shell IDList Array";
    }

    /// <summary>
    /// The shared data, read-only: each format's value as it was shared (text, the clipboard's HTML format, a Uri, the
    /// storage items).
    /// </summary>
    public sealed class DataPackageView
    {
        private readonly IDictionary<string, object> formats;

        public DataPackageView(IDictionary<string, object> formats) => this.formats = formats;

        public bool Contains(string formatId) => formats.ContainsKey(formatId);

        public IAsyncOperation<IReadOnlyList<IStorageItem>> GetStorageItemsAsync() => Get<IReadOnlyList<IStorageItem>>(StandardDataFormats.StorageItems);

        public IAsyncOperation<string> GetTextAsync() => Get<string>(StandardDataFormats.Text);

        public IAsyncOperation<string> GetHtmlFormatAsync() => Get<string>(StandardDataFormats.Html);

        public IAsyncOperation<Uri> GetWebLinkAsync() => Get<Uri>(StandardDataFormats.WebLink);

        public IAsyncOperation<Uri> GetUriAsync() => Get<Uri>(StandardDataFormats.Uri);

        private IAsyncOperation<T> Get<T>(string formatId) =>
            new TaskAsyncOperation<T>(formats.TryGetValue(formatId, out object value)
                ? Task.FromResult((T)value)
                : Task.FromException<T>(new InvalidOperationException("The shared data has no " + formatId + ".")));
    }

    public static partial class HtmlFormatHelper
    {
        /// <summary>
        /// The fragment of the clipboard's HTML format, between its header's StartFragment and EndFragment byte offsets
        /// (UTF-8); text without that header is taken as the fragment itself.
        /// </summary>
        public static string GetStaticFragment(string htmlFormat)
        {
            int start = Offset(htmlFormat, "StartFragment:"), end = Offset(htmlFormat, "EndFragment:");
            if (start < 0 || end < start)
            {
                return htmlFormat;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(htmlFormat);
            return Encoding.UTF8.GetString(bytes, start, Math.Min(end, bytes.Length) - start);
        }

        private static int Offset(string htmlFormat, string name)
        {
            int at = htmlFormat.IndexOf(name, StringComparison.Ordinal);
            if (at < 0)
            {
                return -1;
            }

            int lineEnd = htmlFormat.IndexOfAny(new[] { '\r', '\n' }, at);
            string digits = htmlFormat.Substring(at + name.Length, (lineEnd < 0 ? htmlFormat.Length : lineEnd) - at - name.Length);
            return int.TryParse(digits, out int offset) ? offset : -1;
        }
    }
}
