using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace OfficeSuite.DragAndDrop.Wpf
{
    public static class ClipboardHelper
    {
        private const string Header = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";
        private const string StartFragment = "<!--StartFragment-->";
        private const string EndFragment = "<!--EndFragment-->";

        /// <summary>
        /// A data object holding <paramref name="html"/> in the clipboard's HTML format (CF_HTML, with
        /// its byte-offset header) and, with the tags stripped, as text.
        /// </summary>
        public static DataObject CreateTextDataObject(string html)
        {
            var dataObject = new DataObject();
            dataObject.SetData(DataFormats.Html, ToClipboardHtml(html));
            var text = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "</tr>|<br\\s*/?>", "\r\n", RegexOptions.IgnoreCase), "<[^>]*>", " ")).Trim();
            dataObject.SetData(DataFormats.UnicodeText, text);
            return dataObject;
        }

        private static string ToClipboardHtml(string html)
        {
            var headerLength = string.Format(Header, 0, 0, 0, 0).Length;
            var body = StartFragment + html + EndFragment;
            var startFragment = headerLength + StartFragment.Length;
            var endFragment = headerLength + Encoding.UTF8.GetByteCount(StartFragment + html);
            var endHtml = headerLength + Encoding.UTF8.GetByteCount(body);
            return string.Format(Header, headerLength, endHtml, startFragment, endFragment) + body;
        }
    }
}
