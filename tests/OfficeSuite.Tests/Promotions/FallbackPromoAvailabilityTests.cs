using System;
using System.Collections.Generic;
using System.IO;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.FallbackPromo;
using MiraLor.TagManager.Providers.FallbackPromo;
using MiraLor.Utils;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.FallbackPromo;
using QuareFen.BrivoVia.Data;
using MiraLor;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Tests.AppMode;
using Xunit;

namespace OfficeSuite.Tests.Promotions
{
    public class FallbackPromoAvailabilityTests
    {
        private const string OfferInApp = "drarator.offer";
        private static readonly DateTime Now = new DateTime(2026, 3, 20, 12, 0, 0, DateTimeKind.Utc);

        private static bool IsAvailable(ApplicationMode mode, FallbackOfferConfiguration offer, int daysSinceInstall, string cartInApp)
        {
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-fallback-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using var repository = new SharedSettingsRepository(Path.Combine(folder, "shared.db"), null);
                var availability = new FallbackPromoAvailability(mode, new Config(offer), repository, new Clock(),
                    new Registries(Now.AddDays(-daysSinceInstall)));
                return availability.IsPromoAvailable(cartInApp);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private static ApplicationMode FreeMode()
        {
            ApplicationMode mode = ApplicationModeTests.Mode();
            mode.UpdateBrivoViaPurchase(new PurchaseInfoModel(), false, null);
            return mode;
        }

        [Fact]
        public void AFreeUserIsOfferedTheFallbackDiscountOnceTheDaysSinceInstallHavePassed()
        {
            var offer = new FallbackOfferConfiguration(true, installedDateThreshold: 5, lastSeenDateThreshold: 3, OfferInApp);

            Assert.False(IsAvailable(FreeMode(), offer, daysSinceInstall: 4, "drarator.monthly"));
            Assert.True(IsAvailable(FreeMode(), offer, daysSinceInstall: 5, "drarator.monthly"));
        }

        [Fact]
        public void TheOfferIsWithheldWhenDisabledFromPremiumUsersAndFromACartAlreadyOnIt()
        {
            var offer = new FallbackOfferConfiguration(true, installedDateThreshold: 5, lastSeenDateThreshold: 3, OfferInApp);
            ApplicationMode premium = ApplicationModeTests.Mode();
            premium.UpdateBrivoViaPurchase(new PurchaseInfoModel(PurchaseInfoStatus.Ok, "plan", Now.AddDays(30),
                new Dictionary<string, string> { ["MDP-W"] = "yes" }), true, null);

            Assert.True(premium.IsPremium);
            Assert.False(IsAvailable(premium, offer, daysSinceInstall: 30, "drarator.monthly"));
            Assert.False(IsAvailable(FreeMode(), offer, daysSinceInstall: 30, OfferInApp));
            Assert.False(IsAvailable(FreeMode(), new FallbackOfferConfiguration(false, 5, 3, OfferInApp), daysSinceInstall: 30, "drarator.monthly"));
        }

        private sealed class Config(FallbackOfferConfiguration offer) : IFallbackOfferConfigProvider
        {
            public event EventHandler Changed { add { } remove { } }
            public FallbackOfferConfiguration GetFallbackOfferConfiguration() => offer;
        }

        private sealed class Clock : IDateTimeProvider
        {
            public DateTime UtcNow => FallbackPromoAvailabilityTests.Now;
            public DateTime Now => UtcNow.ToLocalTime();
            public DateTime Today => Now.Date;
        }

        private sealed class Registries(DateTime startupDate) : IQuarefenRegistries
        {
            public bool TryReadStartupDate(out DateTime firstStartupDate)
            {
                firstStartupDate = startupDate;
                return true;
            }

            public int GetDaysSinceFirstStartupOrZero() => (Now - startupDate).Days;
            public bool TryReadPinToTaskbarPromptDate(ApplicationID applicationId, out DateTime promptDateUtc)
            {
                promptDateUtc = default;
                return false;
            }

            public bool TryWritePinToTaskbarPromptDate(ApplicationID applicationId, DateTime promptDateUtc) => false;
        }
    }
}
