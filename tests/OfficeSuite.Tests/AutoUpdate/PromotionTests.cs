using System;
using System.IO;
using System.Linq;
using AutoUpdate.Promotions;
using MiraLor.BrivoVia.Data.Promotions;
using MiraLor.Promotions;
using MiraLor.Utils.XmlSerialization;
using OfficeSuite.BrivoVia.Conversions;
using QuareFen.BrivoVia.Data.Promotions;
using Xunit;

namespace OfficeSuite.Tests.AutoUpdate
{
    public class PromotionTests
    {
        private static PromotionData ServicePromotion(string buildNumber = "2.1", string visibleIf = "GreaterThanOrEqual",
            string plan = "", PromotionGroup[] groups = null, int? maxViews = null)
        {
            return new PromotionData
            {
                Id = "promo-1",
                ActiveFrom = UnixTimeConverter.ToUnixTimestamp(DateTime.UtcNow.AddDays(-1)),
                ActiveTo = UnixTimeConverter.ToUnixTimestamp(DateTime.UtcNow.AddDays(1)),
                MessageGroups = groups ?? new[] { PromotionGroup.Promo },
                Payload = new PayloadData
                {
                    NotificationTitle = "Title",
                    NotificationContent = "Content",
                    ActionText = "Open",
                    ActionUrl = "https://example.invalid/offer",
                    BuildNumber = buildNumber,
                    VisibleIf = visibleIf,
                    PromotionPlan = plan,
                    MaxCountOfViews = maxViews,
                    DisplayInNotificationPanel = true,
                },
            };
        }

        // The updater shows a downloaded promotion as a toast only to the builds its rule names.
        [Fact]
        public void AServicePromotionIsToastedOnlyToTheBuildsItsRuleNames()
        {
            Promotion promotion = PromotionDataToPromotionTransformer.Transform(ServicePromotion());
            var filter = new ToastPromotionVisibilityFilter();

            Assert.True(filter.Filter(promotion, new Version(2, 1, 5), "", false));
            Assert.False(filter.Filter(promotion, new Version(2, 0, 9), "", false));

            promotion.IsPresented = true;
            Assert.False(filter.Filter(promotion, new Version(2, 1, 5), "", false));
        }

        // An unreadable build rule restricts nothing; an expired promotion and another edition's stay hidden.
        [Fact]
        public void RulesTheServiceGivesDecideTheToast()
        {
            var filter = new ToastPromotionVisibilityFilter();
            Assert.True(filter.Filter(PromotionDataToPromotionTransformer.Transform(ServicePromotion(visibleIf: "whatever")), new Version(1, 0), "", false));

            PromotionData expired = ServicePromotion();
            expired.ActiveTo = UnixTimeConverter.ToUnixTimestamp(DateTime.UtcNow.AddMinutes(-1));
            Assert.False(filter.Filter(PromotionDataToPromotionTransformer.Transform(expired), new Version(3, 0), "", false));

            Promotion forOneOff = PromotionDataToPromotionTransformer.Transform(ServicePromotion(plan: " OneOff "));
            Assert.True(filter.Filter(forOneOff, new Version(3, 0), "oneoff", false));
            Assert.False(filter.Filter(forOneOff, new Version(3, 0), "", false));
        }

        // Premium users see only engage promotions; the panel stops showing one at its view limit.
        [Fact]
        public void PremiumUsersSeeOnlyEngagePromotionsAndThePanelKeepsTheViewLimit()
        {
            var toast = new ToastPromotionVisibilityFilter();
            Promotion promo = PromotionDataToPromotionTransformer.Transform(ServicePromotion());
            Promotion engage = PromotionDataToPromotionTransformer.Transform(ServicePromotion(groups: new[] { PromotionGroup.Engage }, maxViews: 2));
            Assert.False(toast.Filter(promo, new Version(3, 0), "", true));
            Assert.True(toast.Filter(engage, new Version(3, 0), "", true));

            var panel = new PromotionVisibilityFilter();
            engage.CountOfViews = 1;
            Assert.True(panel.Filter(engage, new Version(3, 0), "", true));
            engage.CountOfViews = 2;
            Assert.False(panel.Filter(engage, new Version(3, 0), "", true));
        }

        // The promotions file keeps what was downloaded and what was presented.
        [Fact]
        public void ThePromotionsFileKeepsThePromotionAndItsViews()
        {
            Promotion promotion = PromotionDataToPromotionTransformer.Transform(ServicePromotion(groups: new[] { PromotionGroup.Engage }, maxViews: 3));
            promotion.IsPresented = true;
            promotion.CountOfViews = 2;

            using var stream = new MemoryStream();
            var serializer = new StreamXmlSerializer<PromotionsContainer>(stream);
            serializer.Serialize(new PromotionsContainer { Promotions = new[] { promotion } });
            Promotion read = serializer.Deserialize().Promotions.Single();

            Assert.True(new PromotionEqualityComparer().Equals(promotion, read));
            Assert.True(read.IsPresented);
            Assert.Equal(2, read.CountOfViews);
            Assert.Equal(3, read.MaximumCountOfViews);
            Assert.Equal(new[] { PromotionGroup.Engage }, read.PromotionGroups);
            Assert.Equal(new Version(2, 1), read.Payload.BuildNumber);
            Assert.Equal(ComparisonOperator.GreaterThanOrEqual, read.Payload.VisibleIf);
            Assert.Equal(promotion.ActiveToUtc, read.ActiveToUtc);
        }
    }
}
