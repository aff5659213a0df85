using System;
using QuareFen.Logging;
using QuareFen.Windows.CommandLine;
using Xunit;

namespace OfficeSuite.Tests.Presentations
{
    /// <summary>
    /// The command line as the presentations program's start reads it (121's App, an OfficeDocumentApplication, parses the
    /// arguments with 104's CommandLineArgumentsParser, an ArgumentsParser, before SlidesStartupCommandFactory picks the
    /// command from them).
    /// </summary>
    public class SlidesCommandLineTests
    {
        [Fact]
        public void AFileIsTheOneToOpenAndASwitchTakesTheValueAfterIt()
        {
            var arguments = new ArgumentsParser(new NullLogger())
                .Parse(new[] { "Quarterly Review.pptx", "/Triggered-By", "context-menu", "/open-new-file" });

            Assert.Equal("Quarterly Review.pptx", arguments["open-file"]);
            Assert.Equal("context-menu", arguments["triggered-by"]);
            Assert.Equal(string.Empty, arguments["open-new-file"]);
            Assert.Empty(new ArgumentsParser(new NullLogger()).Parse(new string[0]));
        }

        [Fact]
        public void AParserWithoutALoggerIsRefused()
        {
            Assert.Throws<ArgumentNullException>(() => new ArgumentsParser(null));
        }
    }
}
