using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.BrivoVia.Conversions;
using OfficeSuite.BrivoVia.Data;

namespace QuareFen.BrivoVia.Data.Extensions
{
    public static class FeaturesResultExtensions
    {
        /// <summary>
        /// The service's status words to the purchase states; a purchase without an end date runs
        /// until further notice.
        /// </summary>
        public static IPurchaseInfo ToPurchaseInfo(this FeaturesResult features)
        {
            if (features == null)
            {
                return new PurchaseInfoModel();
            }

            PurchaseInfoStatus status = features.Status switch
            {
                FeaturesResultStatuses.Yes => PurchaseInfoStatus.Ok,
                FeaturesResultStatuses.Expired => PurchaseInfoStatus.Expired,
                FeaturesResultStatuses.TooManyDevices => PurchaseInfoStatus.DeviceLimit,
                _ => PurchaseInfoStatus.Free,
            };
            DateTime expires = features.Expires is long unixTimestamp
                ? UnixTimeConverter.FromUnixTimestamp(unixTimestamp)
                : status == PurchaseInfoStatus.Ok || status == PurchaseInfoStatus.DeviceLimit ? DateTime.MaxValue : DateTime.MinValue;

            return new PurchaseInfoModel(status, features.PricingPlanName, expires, features.Features)
            {
                Available = new Dictionary<string, string>(features.Available ?? new Dictionary<string, string>()),
                StorageSize = features.StorageSize,
                StorageTier = features.StorageTier,
                ExpiringSubscriptions = features.ExpiringSubscriptions ?? new ExpiringSubscription[0],
                ExpiredSubscriptions = features.ExpiredSubscriptions ?? new ExpiredSubscription[0],
                SubscriptionsWithFullSlots = features.SubscriptionsWithFullSlots ?? new FullSlotsSubscription[0],
            };
        }
    }

    public static class PurchaseInfoExtensions
    {
        /// <summary>
        /// The purchase as a stored model; a model is handed back as it is.
        /// </summary>
        public static PurchaseInfoModel ToPurchaseInfoModel(this IPurchaseInfo purchase)
        {
            if (purchase is PurchaseInfoModel model)
            {
                return model;
            }

            return new PurchaseInfoModel(purchase.Status, purchase.PlanName, purchase.Expires, purchase.Features.ToDictionary(feature => feature.Key, feature => feature.Value))
            {
                Available = purchase.Available.ToDictionary(feature => feature.Key, feature => feature.Value),
                StorageSize = purchase.StorageSize,
                StorageTier = purchase.StorageTier,
                ExpiringSubscriptions = purchase.ExpiringSubscriptions.ToArray(),
                ExpiredSubscriptions = purchase.ExpiredSubscriptions.ToArray(),
                SubscriptionsWithFullSlots = purchase.SubscriptionsWithFullSlots.ToArray(),
            };
        }
    }
}
