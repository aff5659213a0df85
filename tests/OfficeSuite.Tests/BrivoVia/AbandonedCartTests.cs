using System;
using System.IO;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers.PurchaseNotification;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.PurchaseNotification;
using QuareFen.Monetization.Purchases;
using Xunit;

namespace OfficeSuite.Tests.BrivoVia
{
    public class AbandonedCartTests
    {
        private static void WithRepository(Action<SharedSettingsRepository> action)
        {
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-cart-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using var repository = new SharedSettingsRepository(Path.Combine(folder, "shared.db"), null);
                action(repository);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AnAbandonedCartIsKeptWithItsAddOnsForTheReminderThatReopensIt()
        {
            WithRepository(repository =>
            {
                new SharedSettingsAbandonedCarts(new Config(true), repository).Store(
                    new AbandonedCart("drarator.monthly", "upgrade", "SAVE10", true, "B")
                    {
                        AddOns = new[] { "ai.tokens", "pdf.extra" },
                        SelectedAddOns = new[] { "pdf.extra" }
                    });

                IAbandonedPurchaseSettings settings = repository.Read<IAbandonedPurchaseSettings>();
                Assert.Equal("drarator.monthly", settings.InApp);
                Assert.Equal("SAVE10", settings.DiscountCode);
                Assert.Equal(new[] { "ai.tokens", "pdf.extra" }, settings.GetAddOns());
                Assert.Equal(new[] { "pdf.extra" }, settings.GetSelectedAddOns());
            });
        }

        [Fact]
        public void NoCartIsKeptWhileTheRemoteConfigurationTurnsTheReminderOff()
        {
            WithRepository(repository =>
            {
                new SharedSettingsAbandonedCarts(new Config(false), repository).Store(
                    new AbandonedCart("drarator.monthly", "upgrade", "SAVE10", true, "B"));

                IAbandonedPurchaseSettings settings = repository.Read<IAbandonedPurchaseSettings>();
                Assert.Null(settings.InApp);
                Assert.Empty(settings.GetAddOns());
            });
        }

        private sealed class Config(bool isEnabled) : IAbandonedPurchaseConfigProvider
        {
            public event EventHandler Changed { add { } remove { } }
            public AbandonedPurchaseConfiguration GetAbandonedPurchaseConfig() => new AbandonedPurchaseConfiguration(isEnabled);
        }
    }
}
