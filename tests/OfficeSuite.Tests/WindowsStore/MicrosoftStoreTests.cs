using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using BrivoViaServer;
using MiraLor.ABTests;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.InApps;
using MiraLor.WindowsStore.Settings;
using OfficeSuite.Settings;
using OfficeSuite.Tests.AppMode;
using OfficeSuite.Tests.BrivoVia;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.Data;
using QuareFen.Telemetry;
using Synchronizer.Apps.Common;
using SynchronizerApp.UWP;
using Windows.Services.Store;
using Xunit;

namespace OfficeSuite.Tests.WindowsStore
{
    [Collection("account service")]
    public class MicrosoftStoreTests : IDisposable
    {
        private readonly MicrosoftStore store = new MicrosoftStore(new InAppIds(), new NullTelemetry());

        public void Dispose() => StoreContext.GetDefault().RemoveLicenses();

        [Fact]
        public async Task TheStoreAnswersUnpaidUntilATestPutsALicenceInTheUsersCollection()
        {
            LicenseCheckResult unpaid = await store.CheckLicensesAsync(IntPtr.Zero);
            Assert.False(unpaid.AppLicenseCheckResult.HasAppLicense);
            Assert.Empty(unpaid.SubsciptionLicenses);
            Assert.Null(await store.GetSellableProductAsync("officesuite.premium.yearly"));

            StoreContext.GetDefault().AddLicense(new StoreLicense("9P0/0001", "officesuite.premium.yearly", DateTimeOffset.UtcNow.AddDays(365)));
            StoreContext.GetDefault().AddLicense(new StoreLicense("9P0/0002", "officesuite.premium.monthly", DateTimeOffset.UtcNow.AddDays(-1)));
            StoreContext.GetDefault().AddLicense(new StoreLicense("9P0/0003", "other.app.yearly", DateTimeOffset.UtcNow.AddDays(365)));

            LicenseCheckResult paid = await store.CheckLicensesAsync(IntPtr.Zero);
            Assert.Equal("officesuite.premium.yearly", paid.SubsciptionLicenses.Single().InAppOfferToken);
        }

        [Fact]
        public async Task AStoreLicenceWhosePlanTheAccountServiceDoesNotConfirmIsCachedForAllProgramsButLeavesTheUserFree()
        {
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-store-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using var server = new AccountServiceStandIn();
                MiraLor.BrivoVia.BrivoVia.Instance.ApiUrl = server.Url;
                using var repository = new SharedSettingsRepository(Path.Combine(folder, "shared.db"), null);
                var mode = ApplicationModeTests.StoreMode();
                var account = new BrivoViaService(MiraLor.BrivoVia.BrivoVia.Instance.Api, null, null, mode,
                    new BrivoViaServiceTests.ProductFeatures(), new BrivoViaServiceTests.NoActivationKey(), "device");
                var connect = new WindowsStoreConnect(store, mode, account, new WindowsStoreSettings(repository), new PaymentCreator(),
                    new SynchronizerPurchaseVerifier(), new SynchronizerInAppDaffaultFeatures(), new NullABTestGroup(),
                    new MicrosoftStoreDraraTorAppInfo(), new NullTelemetry());
                bool initFinished = false;
                connect.InitFinished += (_, _) => initFinished = true;

                await connect.Init();
                Assert.True(initFinished);
                Assert.True(mode.IsFree);
                Assert.Empty(new WindowsStoreSettings(repository).StoredPurchases);

                StoreContext.GetDefault().AddLicense(new StoreLicense("9P0/0001", "officesuite.premium.yearly", DateTimeOffset.UtcNow.AddDays(365)));
                StoreLicense licence = await connect.RefreshFromContext("officesuite.premium.yearly", IntPtr.Zero);

                // The account service answers no plan for the in-app: the default plan lists the product's
                // feature but stays free, and the refresh time is left for the next start to retry.
                Assert.Equal("9P0/0001", licence.SkuStoreId);
                Assert.True(mode.IsFree);
                var otherProgram = new WindowsStoreSettings(repository);
                PurchaseInfoModel cached = otherProgram.StoredPurchases["officesuite.premium.yearly"];
                Assert.Equal(PurchaseInfoStatus.Free, cached.Status);
                Assert.Equal("yes", cached.Features["MDP-W"]);
                Assert.Equal(DateTime.MinValue, otherProgram.LastFeaturesRefreshUtc);
                Assert.False(connect.ShouldLink());

                // The anonymous save of the payment is refused, so the purchase is not taken as linked.
                await connect.Init();
                Assert.False(otherProgram.IsPurchaseOccupiedForAnonymous("officesuite.premium.yearly"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private sealed class InAppIds : IUwpInAppIdsProvider
        {
            public IEnumerable<string> SupportedInAppIds { get; } = new[] { "officesuite.premium.yearly", "officesuite.premium.monthly" };
            public string OneOffStoreProductId => "9OFFICE";
            public string OneOffInAppId => "officesuite.oneoff";
        }
    }
}
