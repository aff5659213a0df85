using System;
using System.IO;
using MiraLor.TagManager;
using OfficeSuite.TagManager;
using PDFEditor.Apps.Common.TagManager.Configurations;
using PDFEditorApp.TagManager.Configurations;
using Xunit;

namespace OfficeSuite.Tests.PDFEditor
{
    // The editor's tag-manager configurations: a value the remote configuration did not deliver takes the built-in default.
    public class TagManagerConfigurationsTests
    {
        [Fact]
        public void HelpCenter_feedback_page_follows_the_exact_language_code_unless_one_is_delivered()
        {
            HelpCenterConfiguration Help(string feedbackUrl, string language) =>
                new HelpCenterConfiguration(null, null, null, null, null, feedbackUrl, language);

            Assert.Equal("https://www.surveymonkey.com/r/HLWVXLJ", Help(null, "de-DE").ProvideFeedbackUrl);
            Assert.Equal("https://www.surveymonkey.com/r/2D3GJ6Y", Help(null, "de-de").ProvideFeedbackUrl);
            Assert.Equal("https://feedback.example/pdf", Help("https://feedback.example/pdf", "fr-FR").ProvideFeedbackUrl);
            Assert.StartsWith("https://docapp.example/help/windows?", Help(null, "en-US").HelpCenterUrl);
        }

        [Fact]
        public void RateUs_keeps_zero_days_but_replaces_missing_or_negative_days_and_counts_below_one()
        {
            var config = new RateUsConfiguration(0, null, -3, null, "https://uwp.example", null, null, 0, 5, -1, 0);

            Assert.Equal(0, config.DoNotShowAfterCloseDays);
            Assert.Equal(60, config.DoNotShowAfterPositiveRateDays);
            Assert.Equal(60, config.DoNotShowAfterNegativeRateDays);
            Assert.Equal("https://uwp.example", config.RateUsNegativeUrlUwp);
            Assert.Equal(1, config.ShowAfterSavedDocumentsCount);
            Assert.Equal(5, config.ShowAfterOpenedDocumentsCount);
            Assert.Equal(10, config.ShowAfterOpenedDocumentInactivitySeconds);
        }

        [Fact]
        public void LongTermFreeUserPromo_takes_zero_thresholds_as_missing_but_keeps_a_zero_limit()
        {
            var promo = new LongTermFreeUserPromoConfiguration(true, 0, 300, 0, 0, null, null);
            var notification = new LongTermFreeUserPromoNotificationConfiguration(true, 0, 2);

            Assert.Equal(180, promo.DaysSinceInstallThresholdOld);
            Assert.Equal(300, promo.DaysSinceInstallThresholdOlder);
            Assert.Equal(365, promo.DaysSinceInstallThresholdOldest);
            Assert.Equal(0, promo.MaxViewsPerDay);
            Assert.Equal(3, promo.MaxDaysShownPerMonth);
            Assert.Equal(200, promo.MaxDaysShown);
            Assert.Equal(7, notification.NotificationDelayDays);
            Assert.Equal(2, notification.NotificationFrequencyDays);
        }

        [Fact]
        public void WinBack_replaces_unset_thresholds_and_view_limits()
        {
            var config = new WinBackConfiguration(true, 0, 0, 0, null, 3);

            Assert.Equal(15, config.FreeTrialThresholdDays);
            Assert.Equal(14, config.DaysBeforeExpirationThreshold);
            Assert.Equal(0, config.DaysBetweenViews);
            Assert.Equal(50, config.MaxViews);
            Assert.Equal(3, config.MaxViewsPerDay);
        }

        [Fact]
        public void A_missing_or_unreadable_configuration_file_ends_in_the_tag_managers_loading_error()
        {
            string file = Path.Combine(Path.GetTempPath(), "officesuite-tag-manager-" + Guid.NewGuid().ToString("N"), "pdfExtraTagManagerConfiguration.xml");
            var serializer = new TagManagerXmlSerializer<WpfPdfExtraTagManagerConfiguration>(file);
            try
            {
                Assert.Throws<TagManagerLoadingException>(() => serializer.Load());

                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "not the configuration");
                Assert.NotNull(Assert.Throws<TagManagerLoadingException>(() => serializer.Load()).InnerException);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }
    }
}
