using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Exceptions;
using OfficeSuite.Tests.Helpers;
using Xunit;

namespace OfficeSuite.Tests.BrivoVia
{
    public class BrivoViaApiV2Tests
    {
        private static BrivoViaApiV2 Api(string url) => new BrivoViaApiV2(new HttpClient(), "app-id", "device-1", url, "1.2.3");

        [Fact]
        public async Task ReportInAppEvent_PostsTheReportAsJsonToTheDevicesEvents()
        {
            using var server = new LocalHttpServer(_ => (200, ""));

            await Api(server.Url + "api/").ReportInAppEvent(new InAppEventReport(), CancellationToken.None);

            Assert.Equal("POST /api/devices/current/events {}", server.Requests.Single());
        }

        [Fact]
        public async Task AnErrorBodyBecomesErrorResponseExceptionWithItsCodeAndStatus()
        {
            using var server = new LocalHttpServer(_ => (401, "{\"error\":{\"code\":\"invalidToken\",\"message\":\"token expired\"}}"));

            var ex = await Assert.ThrowsAsync<ErrorResponseException>(() => Api(server.Url).ReportInAppEvent(new InAppEventReport(), CancellationToken.None));

            Assert.Equal(HttpStatusCode.Unauthorized, ex.StatusCode);
            Assert.Equal("invalidToken", ex.Error.Code);
            Assert.Equal("token expired", ex.Error.Message);
        }

        [Theory]
        [InlineData("<html>Bad gateway</html>")]
        [InlineData("{\"status\":\"down\"}")]
        public async Task AnErrorStatusWithoutAnErrorObjectBecomesHttpStatusException(string body)
        {
            using var server = new LocalHttpServer(_ => (502, body));

            var ex = await Assert.ThrowsAsync<HttpStatusException>(() => Api(server.Url).ReportInAppEvent(new InAppEventReport(), CancellationToken.None));

            Assert.Equal(HttpStatusCode.BadGateway, ex.StatusCode);
            Assert.Equal("MS Connect answered 502 BadGateway", ex.Message);
        }

        [Fact]
        public async Task NoServerListeningBecomesServerUnavailableException()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            await Assert.ThrowsAsync<ServerUnavailableException>(() => Api($"http://127.0.0.1:{port}/").ReportInAppEvent(new InAppEventReport(), CancellationToken.None));
        }
    }
}
