using System.Threading;
using System.Threading.Tasks;
using BrivoViaServer;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Errors;
using Xunit;

namespace OfficeSuite.Tests.BrivoVia
{
    public class SignInTests
    {
        [Fact]
        public async Task SignInOnAnAccountServiceWithoutTheAccountFailsWithTheServicesOwnError()
        {
            using var service = new AccountServiceStandIn();
            var api = new BrivoViaAPI("app-id", "device-1", service.Url, "en");

            var error = await Assert.ThrowsAsync<ServerCodeErrorException>(() => api.Login("someone@example.com", "secret", CancellationToken.None));

            Assert.Equal(ServerCodeErrorException.ApiErrorCode.identityNotFound, error.Code);
            Assert.Equal("auth/sign-in", error.Command);
            Assert.Contains("identityNotFound", error.Message);
        }
    }
}
