using PDFCommon.CommandLine;
using Xunit;

namespace OfficeSuite.Tests.PDF
{
    public class PdfCommandLineTests
    {
        [Fact]
        public void TheStoreAppsProtocolUriIsReadAsItsPathSegmentsAndOtherArgumentsAsTheyAre()
        {
            var parser = new PDFCommandLineArgumentsParser(null);

            var fromUri = parser.Parse(new[] { "com.quarefen.pdfextrauwp:/extra-action=Sign/" + "Annual%20Report.pdf" });
            Assert.Equal("Sign", fromUri["extra-action"]);

            var plain = parser.Parse(new[] { "Annual Report.pdf", "/extra-action=Sign" });
            Assert.Equal("Annual Report.pdf", plain["open-file"]);
            Assert.Equal("Sign", plain["extra-action"]);
        }
    }
}
