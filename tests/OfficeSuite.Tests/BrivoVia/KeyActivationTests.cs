using System.Threading.Tasks;
using BrivoViaServer;
using MiraLor.AppMode;
using MiraLor.BrivoVia.Features;
using MiraLor.Controls.Dialogs.GoPremium.ActivateWithKey;
using MiraLor.Utils.Analytics;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.Tests.AppMode;
using OfficeSuite.Tests.QuareFen;
using QuareFen.BrivoVia.Data;
using QuareFen.Localization.Resources;
using Synchronizer.Apps.Common;
using Xunit;
using AccountService = MiraLor.BrivoVia.BrivoVia;

namespace OfficeSuite.Tests.BrivoVia
{
    [Collection("account service")]
    public class KeyActivationTests
    {
        [Fact]
        public async Task AKeyTheAccountServiceRefusesActivatesNothingAndTheUserStaysFree()
        {
            using var server = new AccountServiceStandIn();
            AccountService service = AccountService.Instance;
            service.ApiUrl = server.Url;
            ApplicationMode mode = ApplicationModeTests.Mode();
            mode.UpdateBrivoViaPurchase(new PurchaseInfoModel(), false, null);
            var activator = new KeyActivator(service, new SynchronizerPurchaseVerifier(), new MSGA4AnalyticsImpl(null, null, false),
                new DraraTorRelevantFeatures(), mode, null, new RecordingLogger());

            ActivationResult result = await activator.ActivateWithKeyAsync("AAAA-BBBB-CCCC", "file menu");

            Assert.Equal(ActivationResultType.Error, result.Type);
            Assert.Equal(SharedStrings.SubscriptionWithKeyError, result.ErrorMessage);
            Assert.Equal(ApiErrorCode.invalidToken.ToString(), result.ErrorCode);
            Assert.Null(result.SuccessData);
            Assert.False(mode.IsPremium);
            Assert.True(mode.IsFree);
        }
    }
}
