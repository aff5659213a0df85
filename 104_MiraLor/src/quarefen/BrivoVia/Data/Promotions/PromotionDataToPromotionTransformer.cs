using System;
using System.Linq;
using MiraLor.BrivoVia.Data.Promotions;
using MiraLor.Promotions;
using OfficeSuite.BrivoVia.Conversions;

namespace QuareFen.BrivoVia.Data.Promotions
{
    /// <summary>
    /// Turns a promotion as the service sends it into the promotion that is stored and shown: times from Unix
    /// seconds, the build number and its comparison parsed (unreadable ones mean no build restriction), the plan as
    /// the edition. Presentation state starts unset.
    /// </summary>
    public static class PromotionDataToPromotionTransformer
    {
        public static Promotion Transform(PromotionData promotionData)
        {
            PayloadData payload = promotionData.Payload;

            return new Promotion
            {
                Id = promotionData.Id,
                ActiveFromUtc = UnixTimeConverter.FromUnixTimestamp(promotionData.ActiveFrom),
                ActiveToUtc = UnixTimeConverter.FromUnixTimestamp(promotionData.ActiveTo),
                PromotionGroups = promotionData.MessageGroups?.ToArray() ?? Array.Empty<PromotionGroup>(),
                DisplayInNotificationPanel = payload?.DisplayInNotificationPanel ?? false,
                MaximumCountOfViews = payload?.MaxCountOfViews ?? 0,
                Payload = payload == null ? null : new PromotionPayload
                {
                    NotificationTitle = payload.NotificationTitle,
                    NotificationContent = payload.NotificationContent,
                    ActionText = payload.ActionText,
                    ActionUrl = payload.ActionUrl,
                    ToastImageUrl = payload.ToastImageUrl,
                    BuildNumber = Version.TryParse(payload.BuildNumber, out Version buildNumber) ? buildNumber : null,
                    VisibleIf = Enum.TryParse(payload.VisibleIf, true, out ComparisonOperator visibleIf) ? visibleIf : ComparisonOperator.None,
                    Edition = payload.PromotionPlan,
                },
            };
        }
    }
}
