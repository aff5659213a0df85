using System;
using MiraLor.CommandLine;
using Xunit;

namespace OfficeSuite.Tests.AppFramework
{
    /// <summary>
    /// A start through the program's link protocol, turned into its command-line arguments.
    /// </summary>
    public class ProtocolToCommandLineArgumentTests
    {
        [Fact]
        public void ProtocolLinkBecomesOneArgumentPerPathSegment()
        {
            var converter = new ProtocolToCommandLineArgument(new[] { "officesuite" });

            Assert.True(converter.IsStartedByProtocol(new[] { "OfficeSuite://open/file%20name.docx" }, out Uri uri));
            Assert.Equal(new[] { "/file name.docx" }, converter.ToStartupArgs(uri));
        }

        [Fact]
        public void LinkSplitOverSeveralArgumentsIsJoined()
        {
            var converter = new ProtocolToCommandLineArgument(new[] { "officesuite" });

            Assert.True(converter.IsStartedByProtocol(new[] { "officesuite://host/", "signin/", "premium" }, out Uri uri));
            Assert.Equal(new[] { "/signin", "/premium" }, converter.ToStartupArgs(uri));
        }

        [Theory]
        [InlineData("https://host/open")]
        [InlineData(@"C:\Documents\report.docx")]
        public void OtherStartsAreNoProtocolStart(string argument)
        {
            var converter = new ProtocolToCommandLineArgument(new[] { "officesuite" });

            Assert.False(converter.IsStartedByProtocol(new[] { argument }, out _));
        }

        [Fact]
        public void NoArgumentsOrNoProtocolsIsNoProtocolStart()
        {
            Assert.False(new ProtocolToCommandLineArgument(new[] { "officesuite" }).IsStartedByProtocol(new string[0], out _));
            Assert.False(new ProtocolToCommandLineArgument(new string[0]).IsStartedByProtocol(new[] { "officesuite://host/x" }, out _));
        }
    }
}
