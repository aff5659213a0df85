using System.Linq;
using System.Text.RegularExpressions;
using QuareFen.Logging;
using QuareFen.Windows.CommandLine;
using Xunit;

namespace OfficeSuite.Tests.DocumentFramework
{
    /// <summary>
    /// A document window that holds a file (104's MSWindow) opens another one from its file menu in another instance of
    /// the program, with the command line of ArgumentsBuilder that 104's InstanceRunner starts it with; that instance's
    /// start reads it (ArgumentsParser, before StartupCommandFactory opens the file). MSWindow itself, and the save
    /// prompt that its close asks, are WPF and load only on Windows: they are checked by reading.
    /// </summary>
    public class AnotherInstanceTests
    {
        [Fact]
        public void TheFileThatTheWindowHandsAnotherInstanceIsTheOneItsStartOpens()
        {
            var local = Parse(ArgumentsBuilder.GetOpenLocalFileArguments(@"C:\Reports\Q1 review.docx"));
            Assert.Equal(@"C:\Reports\Q1 review.docx", local["open-file"]);

            var drive = Parse(ArgumentsBuilder.GetOpenCloudFileArguments("file-key", "me@example.com", "Q1 review.docx", "My Files > Reports", "owner@example.com"));
            Assert.Equal(string.Empty, drive["open-cloud-file"]);
            Assert.Equal(new[] { "file-key", "me@example.com", "Q1 review.docx", "My Files > Reports", "owner@example.com" },
                new[] { "cloud-file-key", "account-id", "cloud-file-name", "cloud-file-path", "cloud-file-account" }.Select(key => drive[key]));

            Assert.Equal(string.Empty, Parse(ArgumentsBuilder.GetOpenNewFileArguments())["open-new-file"]);
        }

        /// <summary>The command line split as the new process gets it: at the spaces outside quotes, the quotes removed.</summary>
        private static System.Collections.Generic.Dictionary<string, string> Parse(string commandLine)
        {
            string[] args = Regex.Matches(commandLine, @"(?:""[^""]*""|\S)+").Cast<Match>().Select(match => match.Value.Replace("\"", string.Empty)).ToArray();
            return new ArgumentsParser(new NullLogger()).Parse(args);
        }
    }
}
