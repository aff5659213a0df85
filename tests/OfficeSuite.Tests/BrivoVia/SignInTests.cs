using System.Threading.Tasks;
using BrivoViaServer;
using MiraLor.BrivoVia.Errors;
using MiraLor.BrivoVia.UI;
using OfficeSuite.BrivoVia.Data;
using QuareFen.Localization.Resources;
using Xunit;
using AccountService = MiraLor.BrivoVia.BrivoVia;

namespace OfficeSuite.Tests.BrivoVia
{
    [Collection("account service")]
    public class SignInTests
    {
        [Fact]
        public async Task AFailedSignInShowsTheServicesErrorAndTheUserStaysSignedOut()
        {
            using var server = new AccountServiceStandIn();
            AccountService service = AccountService.Instance;
            service.ApiUrl = server.Url;
            var screen = new ViewModelWithError();

            var error = await Assert.ThrowsAsync<ServerCodeErrorException>(() => service.Login("someone@example.com", "secret", LoginType.email));
            screen.Error = error;

            Assert.Equal(ApiErrorCode.identityNotFound, error.Code);
            Assert.Equal("auth/sign-in", error.Command);
            Assert.Equal(SharedStrings.MSCEidentityNotFound, screen.ErrorMessage);
            Assert.False(service.CurrentUser.IsLogged);
            Assert.Null(service.UserToken);
        }
    }
}
