using System;
using System.IO;
using AutoUpdate.CustomNotifications.TrialExpiredNotification;
using MiraLor.AppMode;
using MiraLor.Settings;
using OfficeSuite.Settings;
using OfficeSuite.Tests.AppMode;
using OfficeSuite.BrivoVia.Data;
using QuareFen.BrivoVia.Data;
using Xunit;

namespace OfficeSuite.Tests.AutoUpdate
{
    // The updater's trial-expired notification waits for a free user whose last expired subscription
    // is the card-less trial, and is shown once per account.
    public class TrialExpiredNotificationTests
    {
        private static ExpiredSubscription Expired(string origin, int daysAgo) =>
            new ExpiredSubscription { Origin = origin, ExpirationTime = DateTimeOffset.UtcNow.AddDays(-daysAgo).ToUnixTimeSeconds() };

        [Fact]
        public void TheTrialCountsAsEndedOnlyWhenTheCardlessTrialExpiredLast()
        {
            ApplicationMode mode = ApplicationModeTests.Mode();

            mode.UpdateBrivoViaPurchase(new PurchaseInfoModel(), true, null);
            Assert.True(mode.IsFree);
            Assert.False(mode.HasTrialWithoutCardExpiredSubscription);

            mode.UpdateBrivoViaPurchase(new PurchaseInfoModel { ExpiredSubscriptions = new[] { Expired("TRIAL_WITH_REGISTRATION", 2) } }, true, null);
            Assert.True(mode.IsFree);
            Assert.True(mode.HasTrialWithoutCardExpiredSubscription);

            // A paid subscription that expired after the trial is what the user lost last.
            mode.UpdateBrivoViaPurchase(new PurchaseInfoModel { ExpiredSubscriptions = new[] { Expired("TRIAL_WITH_REGISTRATION", 40), Expired("STORE", 3) } }, true, null);
            Assert.False(mode.HasTrialWithoutCardExpiredSubscription);
        }

        [Fact]
        public void TheShowingIsKeptPerAccount()
        {
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-trial-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using var settings = new SharedSettingsRepository(Path.Combine(folder, "shared.db"), null);
                var service = new TrialExpiredNotificationSettingsService(settings);
                Assert.False(service.TryGetNotificationDataForUser("a", out _));

                service.SaveNotificationShown("a", DateTime.UtcNow);
                service.SaveNotificationShown("a", DateTime.UtcNow);
                service.SaveNotificationShown("b", DateTime.UtcNow);

                Assert.True(service.TryGetNotificationDataForUser("a", out TrialExpiredDialogData a));
                Assert.Equal(2, a.DisplayCount);
                Assert.True(service.TryGetNotificationDataForUser("b", out TrialExpiredDialogData b));
                Assert.Equal(1, b.DisplayCount);
                Assert.False(service.TryGetNotificationDataForUser("c", out _));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
