using System;
using System.IO;
using MiraLor.AppMode;
using MiraLor.RateService;
using MiraLor.Settings;
using MiraLor.TagManager.Providers.RateUs;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.RateUs;
using OfficeSuite.Tests.AppMode;
using QuareFen.BrivoVia.Data;
using Xunit;

namespace OfficeSuite.Tests.RateService
{
    public class ReviewRatingServiceTests
    {
        private static RateUsConfiguration Survey(int version, CustomerType customers = CustomerType.All) =>
            new RateUsConfiguration(true, customers, version, 0, "https://negative.example", ReviewProvider.G2,
                "https://positive.example", productLaunches: 3);

        private static void WithRepository(Action<SharedSettingsRepository> action)
        {
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-rate-" + Guid.NewGuid().ToString("N"));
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

        private static ApplicationMode FreeMode()
        {
            ApplicationMode mode = ApplicationModeTests.Mode();
            mode.UpdateBrivoViaPurchase(new PurchaseInfoModel(), false, null);
            return mode;
        }

        [Fact]
        public void TheSurveyIsOfferedAfterEnoughLaunchesAndANewerSurveyStartsCountingAgain()
        {
            WithRepository(repository =>
            {
                repository.Write((IRateUsSettings settings) => settings.ProductLaunches = 2);
                Assert.False(new ReviewRatingService(new Config(Survey(1)), repository, FreeMode()).ShouldRateProduct());

                repository.Write((IRateUsSettings settings) => settings.ProductLaunches = 3);
                Assert.True(new ReviewRatingService(new Config(Survey(1)), repository, FreeMode()).ShouldRateProduct());

                // The user answers version 1; version 2 resets the launches it counted.
                repository.Write((IRateUsSettings settings) => settings.LastRatedSurveyVersion = 1);
                Assert.False(new ReviewRatingService(new Config(Survey(1)), repository, FreeMode()).ShouldRateProduct());
                Assert.False(new ReviewRatingService(new Config(Survey(2)), repository, FreeMode()).ShouldRateProduct());
                Assert.Equal(0, repository.Read<IRateUsSettings>().ProductLaunches);
                Assert.Equal(2, repository.Read<IRateUsSettings>().CurrentSurveyVersion);
            });
        }

        [Fact]
        public void ASurveyForPremiumCustomersIsNotOfferedToAFreeUser()
        {
            WithRepository(repository =>
            {
                repository.Write((IRateUsSettings settings) => settings.ProductLaunches = 10);

                Assert.False(new ReviewRatingService(new Config(Survey(1, CustomerType.Premium)), repository, FreeMode()).ShouldRateProduct());
                Assert.True(new ReviewRatingService(new Config(Survey(1, CustomerType.Free)), repository, FreeMode()).ShouldRateProduct());
            });
        }

        private sealed class Config(RateUsConfiguration configuration) : IRateUsConfigurationProvider
        {
            public event EventHandler Changed { add { } remove { } }
            public RateUsConfiguration GetRateUsConfig() => configuration;
        }
    }
}
