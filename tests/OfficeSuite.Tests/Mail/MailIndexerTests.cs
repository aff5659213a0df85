using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Html.Tidy;
using OfficeSuite.Mail.Indexer;
using OfficeSuite.Organizer;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces.Workers;
using OfficeSuite.Organizer.Rpc.Indexing;
using OfficeSuite.Tests.Organizer.Storage;
using QuareFen;
using QuareFen.Windows.Diagnostics;
using Xunit;

namespace OfficeSuite.Tests.Mail
{
    [Collection("ServiceLocator")]
    public class MailIndexerTests
    {
        private const string Body = "<html><body><p>Meeting at <b>10</b></p><div>Room&nbsp;4 &amp; 5</div></body></html>";

        [Fact]
        public async Task IndexingAMailBodyGivesItsPlainText()
        {
            var response = await new IndexingServiceImpl().ProcessRequestAsync(new IndexingRequest { Payload = Body });

            Assert.Equal("\nMeeting at 10\nRoom\u00a04 & 5", response.Result.Replace("\r\n", "\n"));
            Assert.Equal(response.Result, new IndexingService().ProcessRequest(Body));
        }

        /// <summary>
        /// The Organizer's indexer as its registrations give it: the worker under the settings' MailIndexerServiceName (005's
        /// WordsFromHtmlExtractorService) starts the built indexer program, the registered word extractor reads a mail's
        /// words through it over the user's pipe (103's client in 005's IndexingServiceProxyImpl), and the stopped worker
        /// ends the program. The test gives the program's main thread and its process registry (104's common registrations).
        /// </summary>
        [Fact]
        public void TheOrganizerStartsTheIndexerProgramAndReadsAMailsWordsThroughIt()
        {
            using var fixture = new StorageFixture();
            using var mainThread = new Nito.AsyncEx.AsyncContextThread();
            var scope = MailAccountRegistrationTests.ApplicationServices(fixture, mainThread);
            scope.Services.AddSingleton(ProcessIdentificationFactory.CreateProcessIdentification(ProcessType.Mail));
            scope.Services.RegisterElranexSystemCoreDependencies();
            var provider = scope.BuildContainer().ServiceProvider;
            var indexer = provider.GetService<IWorkerService>(provider.GetService<IGlobalSettings>().MailIndexerServiceName);
            // Windows finds the program by its name beside the Organizer's; Mono, in the working folder once it is marked
            // executable, as a Linux program.
            var workingFolder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Process.Start("chmod", "+x OfficeSuite.Mail.Indexer.exe").WaitForExit();

            try
            {
                mainThread.Factory.StartNew(indexer.Activate).Wait();
                string text = null;
                for (var deadline = DateTime.UtcNow.AddSeconds(60); text == null && DateTime.UtcNow < deadline; Thread.Sleep(200))
                {
                    try
                    {
                        text = provider.GetService<IHtmlWordExtractor>().ExtractWords(Body, CancellationToken.None).Result;
                    }
                    catch (AggregateException)
                    {
                        // The program is still starting: its pipe does not answer yet.
                    }
                }
                Assert.Equal("\nMeeting at 10\nRoom\u00a04 & 5", text?.Replace("\r\n", "\n"));
                Assert.True(IndexerRuns());
            }
            finally
            {
                mainThread.Factory.StartNew(indexer.Deactivate).Wait();
                Environment.CurrentDirectory = workingFolder;
            }

            Assert.False(IndexerRuns());
        }

        /// <summary>
        /// Mono names the processes of its programs after itself: the indexer's is known by its command line.
        /// </summary>
        private static bool IndexerRuns() => Process.GetProcesses().Any(process =>
        {
            try
            {
                return File.ReadAllText($"/proc/{process.Id}/cmdline").Contains("OfficeSuite.Mail.Indexer.exe");
            }
            catch (IOException)
            {
                return false;
            }
        });

        [Fact]
        public void TheIndexerProgramWithNoArgumentExitsAtOnce()
        {
            using var program = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OfficeSuite.Mail.Indexer.exe")) { UseShellExecute = false });

            Assert.True(program.WaitForExit(30000));
            Assert.Equal(0, program.ExitCode);
        }

        [Fact]
        public async Task AnExitSignalReleasesTheIndexerAndEveryLaterWait()
        {
            using (var exit = new ManualResetEvent(false))
            {
                var service = new SignalingServiceImpl(exit);

                await service.SendSignalAsync();
                await service.SendSignalAsync();

                Assert.True(exit.WaitOne(0));
                Assert.True(exit.WaitOne(0));
            }
        }

        [Fact]
        public void OnlyTheBodysTextIsKeptWithNoStylesOrScriptsAndOnlyLineBreaksAndParagraphsBreakLines()
        {
            var text = new HtmlTidy().HtmlToText("<html><head><title>Subject</title></head><body>"
                + "<style>p { color: red }</style><script>var x = 1;</script>one<br>two<span>three</span><p>four</p>five</body></html>");

            Assert.Equal(new[] { "one", "twothree", "four", "five" }, text.Replace("\r\n", "\n").Split('\n'));
            // A plain-text body (073's MailAccountIndexer, 003's AppointmentsIndexer) and a fragment have no body tag.
            Assert.Equal("Lunch at noon", new HtmlTidy().HtmlToText("Lunch at noon"));
            Assert.Equal("Lunch on Tuesday", new HtmlTidy().HtmlToText("<div>Lunch on Tuesday</div>"));
        }

        [Fact]
        public void AnHtmlHeaderAndFooterWithoutABodyTagAreWrittenAroundTheText()
        {
            var converter = new OfficeSuite.Mail.Core.Mime.HtmlToTextConverter
            {
                Header = "<b>Forwarded:</b> ", HeaderFormat = MimeKit.Text.HeaderFooterFormat.Html,
                Footer = " <i>Sent from work</i>", FooterFormat = MimeKit.Text.HeaderFooterFormat.Html,
            };

            Assert.Equal("Forwarded: Lunch at noon. Sent from work", converter.Convert("<body>Lunch at noon.</body>"));
        }
    }
}
