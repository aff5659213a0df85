using PDF.Controls;
using Xunit;

namespace OfficeSuite.Tests.PDF
{
    public class ClipboardUtilsTests
    {
        // Windows HTML Clipboard Format: a header of "Name:value" lines giving the fragment's offsets.
        private static string ClipboardData(string html, int? endOffsetOverride = null)
        {
            const string header = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nSourceURL:x\r\n";
            int start = string.Format(header, 0, 0).Length;
            return string.Format(header, start, endOffsetOverride ?? start + html.Length) + html;
        }

        [Fact]
        public void HtmlIsCutBetweenTheHeaderOffsets()
        {
            string data = ClipboardData("<html><body>Hello</body></html>") + "trailing";

            Assert.Equal("<html><body>Hello</body></html>", ClipboardUtils.ExtractHtmlFromClipboardData(data));
        }

        [Fact]
        public void EndPastTheDataIsClampedToItsLength()
        {
            string data = ClipboardData("<b>x</b>", endOffsetOverride: 900);

            Assert.Equal("<b>x</b>", ClipboardUtils.ExtractHtmlFromClipboardData(data));
        }

        [Fact]
        public void MissingMarkerOrStartPastTheEndGivesNull()
        {
            Assert.Null(ClipboardUtils.ExtractHtmlFromClipboardData("Version:0.9\r\nEndHTML:10\r\n<b>x</b>"));
            Assert.Null(ClipboardUtils.ExtractHtmlFromClipboardData("Version:0.9\r\nStartHTML:5\r\n<b>x</b>"));
            Assert.Null(ClipboardUtils.ExtractHtmlFromClipboardData("StartHTML:500\r\nEndHTML:600\r\n<b>x</b>"));
        }
    }
}
