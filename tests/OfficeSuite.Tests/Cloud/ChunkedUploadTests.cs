using System.IO;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Tests.Helpers;
using OfficeSuite.Tests.QuareFen;
using Synchronizer.Drive;
using Xunit;

namespace OfficeSuite.Tests.Cloud
{
    // The cloud save's upload (FileSyncer): the file in parts of the stream's chunk size, with its method.
    public class ChunkedUploadTests
    {
        [Fact]
        public async Task AFileIsSentInPartsWithTheGivenMethodEachBeforeTheLastAnsweredWith308()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "HelloWorld");
            LocalHttpServer server = null;
            server = new LocalHttpServer(request => (server.Requests.Count < 4 ? 308 : 200, ""));
            using (server)
            {
                OfficeSuite.BrivoVia.FileTransfer.IHttpFileTransfer transfer = new HttpFileTransfer(new RecordingLogger());

                await transfer.UploadFileAsync(server.Url + "stream", file, 3, "PUT", CancellationToken.None);

                Assert.Equal(new[] { "PUT /stream Hel", "PUT /stream loW", "PUT /stream orl", "PUT /stream d" }, server.Requests);
            }

            File.Delete(file);
        }
    }
}
