using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiraLor.BrivoVia.Features;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.Tests.AppMode;
using QuareFen.BrivoVia;
using SynchronizerApp.Configurations;
using Xunit;

namespace OfficeSuite.Tests.SynchronizerApp
{
    /// <summary>
    /// The synchroniser's sync settings (SyncConfig) over the account service that the program registers.
    /// </summary>
    public class SyncConfigTests
    {
        private sealed class ProductFeatures : IProductRelevantFeatures
        {
            public IEnumerable<string> Features { get; } = new[] { "MDP-W" };
            public IEnumerable<string> MainFeatures { get; } = new[] { "MDP-W" };
        }

        private sealed class NoActivationKey : IActivationKeyProvider
        {
            public bool TryGetActivationKey(out string activationKey)
            {
                activationKey = null;
                return false;
            }
        }

        [Fact]
        public async Task TheUploadLimitComesFromThePurchaseAndAFailedRefreshStaysDue()
        {
            // No account API is reachable, so each purchase refresh fails.
            var service = new BrivoViaService(null, null, null, ApplicationModeTests.Mode(), new ProductFeatures(), new NoActivationKey(), "device");
            var config = new SyncConfig(service);

            await service.HandlePurchaseData(new ExtendedFeaturesResult { UserFeatures = new FeaturesResult { UploadFileSizeLimit = 1024 } }, null);
            Assert.Equal(1024, config.UploadFileSizeLimit);

            config.NeedsRefresh = true;
            await Assert.ThrowsAnyAsync<Exception>(() => config.Refresh());
            Assert.True(config.NeedsRefresh);
            // The failed refresh released its guard: the next one asks the service again.
            await Assert.ThrowsAnyAsync<Exception>(() => config.Refresh());
        }
    }
}
