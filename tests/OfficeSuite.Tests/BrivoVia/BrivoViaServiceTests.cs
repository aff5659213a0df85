using System.Collections.Generic;
using System.Threading.Tasks;
using BrivoViaServer;
using MiraLor.AppMode;
using MiraLor.BrivoVia.Errors;
using MiraLor.BrivoVia.Features;
using MiraLor.EventArguments;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.Tests.AppMode;
using QuareFen.BrivoVia;
using Xunit;
using AccountService = MiraLor.BrivoVia.BrivoVia;

namespace OfficeSuite.Tests.BrivoVia
{
    [Collection("account service")]
    public class BrivoViaServiceTests
    {
        private static ExtendedFeaturesResult Features(string status) => new ExtendedFeaturesResult
        {
            UserFeatures = new FeaturesResult
            {
                Status = status,
                PricingPlanName = "plan",
                Features = new Dictionary<string, string> { ["MDP-W"] = FeaturesResultStatuses.Yes },
            },
        };

        [Theory]
        [InlineData(FeaturesResultStatuses.Yes, true, false)]
        [InlineData(FeaturesResultStatuses.Expired, false, true)]
        [InlineData(FeaturesResultStatuses.No, false, false)]
        public async Task TheAccountsFeaturesReadAtSignInDecideThePremiumMode(string status, bool premium, bool expired)
        {
            ApplicationMode mode = ApplicationModeTests.Mode();
            var service = new BrivoViaService(null, null, null, mode, new ProductFeatures(), new NoActivationKey(), "device");
            var signedIn = new List<UserInfoArgs>();
            service.SignedIn += (_, e) => signedIn.Add(e);

            Assert.False(service.User.IsLogged);
            await service.HandleLoginData(new LoginData { AccountId = "account", Token = "token" }, Features(status),
                LoginKind.email, false, false, new List<ChannelProductActivation>());

            Assert.True(service.User.IsLogged);
            Assert.Equal("account", signedIn[0].NewUser.Account);
            Assert.Equal(premium, mode.IsPremium);
            Assert.Equal(expired, mode.IsPremiumExpired);
        }

        [Fact]
        public async Task ASignInThroughTheAccountServersClientFailsWithItsErrorAndTheModeStaysFree()
        {
            using var server = new AccountServiceStandIn();
            AccountService.Instance.ApiUrl = server.Url;
            ApplicationMode mode = ApplicationModeTests.Mode();
            var service = new BrivoViaService(AccountService.Instance.Api, null, null, mode, new ProductFeatures(), new NoActivationKey(), "device");
            await service.InitAsync("en");

            var error = await Assert.ThrowsAsync<ServerCodeErrorException>(() => service.LogInWithExchangeCode("code", "account"));

            Assert.Equal(ApiErrorCode.identityNotFound, error.Code);
            Assert.False(service.User.IsLogged);
            Assert.True(service.IsInitialized);
            Assert.True(mode.IsFree);
        }

        internal sealed class ProductFeatures : IProductRelevantFeatures
        {
            public IEnumerable<string> Features { get; } = new[] { "MDP-W" };
            public IEnumerable<string> MainFeatures { get; } = new[] { "MDP-W" };
        }

        internal sealed class NoActivationKey : IActivationKeyProvider
        {
            public bool TryGetActivationKey(out string activationKey)
            {
                activationKey = null;
                return false;
            }
        }
    }
}
