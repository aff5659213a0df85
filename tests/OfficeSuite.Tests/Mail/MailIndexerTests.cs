using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Html.Tidy;
using OfficeSuite.Mail.Indexer;
using OfficeSuite.Organizer;
using OfficeSuite.Organizer.Rpc.Indexing;
using Xunit;

namespace OfficeSuite.Tests.Mail
{
    public class MailIndexerTests
    {
        private const string Body = "<html><body><p>Meeting at <b>10</b></p><div>Room&nbsp;4 &amp; 5</div></body></html>";

        [Fact]
        public async Task IndexingAMailBodyGivesItsPlainText()
        {
            var response = await new IndexingServiceImpl().ProcessRequestAsync(new IndexingRequest { Payload = Body });

            Assert.Equal("Meeting at 10\n\nRoom\u00a04 & 5", response.Result.Replace("\r\n", "\n"));
            Assert.Equal(response.Result, new IndexingService().ProcessRequest(Body));
        }

        // The indexer program serves the mail window's requests on the user's pipe, as its Main starts the server.
        [Fact]
        public async Task TheIndexerAnswersARequestOverTheUsersPipe()
        {
            var names = new OfficeSuite.Tests.Organizer.RpcTests.PipeNames();
            using (var server = new IndexingServiceServer(() => new IndexingServiceImpl(), new OfficeSuite.Framework.NullLogger(), names))
            using (var client = new OfficeSuite.Tests.Organizer.RpcTests.IndexingClient(names))
            {
                _ = server.RunAsync();
                await client.ConnectAsync(default);

                var response = await client.ProcessRequestAsync(new IndexingRequest { Payload = Body });

                Assert.Equal("Meeting at 10\n\nRoom\u00a04 & 5", response.Result.Replace("\r\n", "\n"));
            }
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
        public void StylesAndScriptsAreNotTextAndOnlyLineBreaksAndBlockEndsBreakLines()
        {
            var text = new HtmlTidy().HtmlToText(
                "<style>p { color: red }</style><script>var x = 1;</script>one<br>two<span>three</span><li>four</li>five");

            Assert.Equal(new[] { "one", "twothree", "four", "five" }, text.Replace("\r\n", "\n").Split('\n'));
        }
    }
}
