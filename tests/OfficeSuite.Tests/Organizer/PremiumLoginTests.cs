using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BrivoViaServer;
using MiraLor.BrivoVia.Features;
using MiraLor.SingleSign;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.Organizer.App;
using OfficeSuite.Tests.Helpers;
using Xunit;
using AccountService = MiraLor.BrivoVia.BrivoVia;

namespace OfficeSuite.Tests.Organizer
{
    [Collection("account service")]
    public class PremiumLoginTests
    {
        [Fact]
        public async Task ARefusedPremiumLoginOnTheCommandLine_IsLoggedNotThrown_SavesNoSingleSign_AndClearingEmptiesTheStore()
        {
            using var server = new AccountServiceStandIn();
            AccountService service = AccountService.Instance;
            service.ApiUrl = server.Url;
            var store = new SingleSignStore();
            var premiumLogin = new PremiumLoginService(service, new OfficeSuiteRelevantFeatures(), new TestLogger(), () => store);

            await premiumLogin.Login("someone@example.com", "secret", CancellationToken.None);

            Assert.Empty(store.Saved);
            Assert.False(service.CurrentUser.IsLogged);

            premiumLogin.ClearLoginData();

            Assert.True(store.Cleared);
        }

        private sealed class SingleSignStore : ISingleSignStore
        {
            public List<LoginKind> Saved { get; } = new List<LoginKind>();

            public bool Cleared { get; private set; }

            public event EventHandler Changed;

            public SingleSignInfo Read() => null;

            public void Save(string accountId, string token, LoginKind loginType) => Saved.Add(loginType);

            public void UpdateToken(string token, string accountId, LoginKind loginType) { }

            public void Clear() => Cleared = true;

            public void Dispose() { }
        }
    }
}
