using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.InApps;
using QuareFen.Telemetry;
using Windows.Services.Store;
using Xunit;

namespace OfficeSuite.Tests.WindowsStore
{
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

        private sealed class InAppIds : IUwpInAppIdsProvider
        {
            public IEnumerable<string> SupportedInAppIds { get; } = new[] { "officesuite.premium.yearly", "officesuite.premium.monthly" };
            public string OneOffStoreProductId => "9OFFICE";
            public string OneOffInAppId => "officesuite.oneoff";
        }
    }
}
