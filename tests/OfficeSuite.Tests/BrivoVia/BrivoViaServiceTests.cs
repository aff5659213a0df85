using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using BrivoViaServer;
using MiraLor.AppMode;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Errors;
using MiraLor.BrivoVia.Features;
using MiraLor.EventArguments;
using MiraLor.Referral.Cello;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.Tests.AppMode;
using OfficeSuite.Tests.Helpers;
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

        [Fact]
        public async Task APremiumAccountSignedInThroughTheAccountServersClientIsReadUnderTheServicesFieldNames()
        {
            const string premium = "{\\\"user\\\":{\\\"status\\\":\\\"yes\\\",\\\"pricingPlanName\\\":\\\"plan\\\",\\\"features\\\":{\\\"MDP-W\\\":\\\"yes\\\"}}}";
            using var server = new LocalHttpServer(request =>
                request.Contains("command=sign-in-by-xchange-code") ? (200, "{\"result\":\"{\\\"accountId\\\":\\\"account\\\",\\\"token\\\":\\\"token\\\"}\"}")
                : request.Contains("command=get-extended-features") ? (200, "{\"result\":\"" + premium + "\"}")
                : (200, "{\"result\":\"[]\"}"));
            AccountService.Instance.ApiUrl = server.Url;
            ApplicationMode mode = ApplicationModeTests.Mode();
            var service = new BrivoViaService(AccountService.Instance.Api, null, null, mode, new ProductFeatures(), new NoActivationKey(), "device");

            await service.LogInWithExchangeCode("code", "account");

            Assert.True(service.User.IsLogged);
            Assert.True(mode.IsPremium);
        }

        [Fact]
        public async Task ThePushTokenReachesTheAccountServicesDeviceInfoUnderItsFieldName()
        {
            using var server = new LocalHttpServer(_ => (200, "{}"));
            AccountService.Instance.ApiUrl = server.Url;

            await new GCMTokenSender(AccountService.Instance.Api).Send("push-token", CancellationToken.None);

            string request = Uri.UnescapeDataString(server.Requests.Single());
            Assert.Contains("command=save-device-info", request);
            Assert.Contains("payload={\"firebaseToken\":\"push-token\"}", request);
        }

        [Fact]
        public async Task TheReferralSandboxTokenForTheSignedInAccountIsNotExpiredWhenIssued()
        {
            var service = new BrivoViaService(null, null, null, ApplicationModeTests.Mode(), new ProductFeatures(), new NoActivationKey(), "device");
            await service.HandleLoginData(new LoginData { AccountId = "account", Token = "token" }, Features(FeaturesResultStatuses.No),
                LoginKind.email, false, false, new List<ChannelProductActivation>());

            var credentials = await new CelloSandboxCredentialsProvider(new CelloSandboxConfiguration("product", "secret"), service).GetCredentialsAsync();

            string payload = credentials.Token.Split('.')[1].Replace('-', '+').Replace('_', '/');
            using var claims = JsonDocument.Parse(Convert.FromBase64String(payload.PadRight((payload.Length + 3) / 4 * 4, '=')));
            Assert.False(claims.RootElement.TryGetProperty("exp", out JsonElement exp) && exp.GetInt64() <= DateTimeOffset.UtcNow.ToUnixTimeSeconds());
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
