/*
 * Converts a FeaturesResult into a PurchaseInfo2: the status string is parsed into the enum first,
 * then the optional Unix expiry is turned into a DateTime based on that status. Scalar plan and
 * storage fields are copied as they are, and the feature maps and subscription lists are copied
 * entry by entry.
 */
using System;
using System.Linq;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.BrivoVia.Data.Extensions
{
    public static class FeaturesResultExtensions
    {
        public static PurchaseInfo2 ToPurchaseInfo(this FeaturesResult features)
        {
            PurchaseInfo2 purchaseInfo = new PurchaseInfo2();

            // Enum.Parse is case-sensitive and throws on a null or unknown status name; it must
            // run before the expiry line, because GetExpireDate depends on the parsed status.
            purchaseInfo.Status = (PurchaseInfoStatus)Enum.Parse(typeof(PurchaseInfoStatus), features.Status);
            purchaseInfo.Expires = GetExpireDate(features.Expires, purchaseInfo.Status);
            purchaseInfo.PlanName = features.PricingPlanName;
            purchaseInfo.StorageSize = features.StorageSize;
            purchaseInfo.StorageTitle = features.StorageTitle;
            purchaseInfo.StorageTier = features.StorageTier;
            purchaseInfo.BinPurgePeriod = features.BinPurgePeriod;
            purchaseInfo.DefaultValidity = features.DefaultValidity;
            purchaseInfo.UploadFileSizeLimit = features.UploadFileSizeLimit;

            foreach (var feature in features.Features)
            {
                purchaseInfo.Features.Add(feature.Key, feature.Value);
            }

            foreach (var availableFeature in features.Available)
            {
                purchaseInfo.Available.Add(availableFeature.Key, availableFeature.Value);
            }

            // A missing source list yields an empty array, so this property is not left null.
            purchaseInfo.ExpiringSubscriptions = features?.ExpiringSubscriptions?.ToArray() ?? new ExpiringSubscription[0];

            purchaseInfo.ExpiredSubscriptions = features?.ExpiredSubscriptions?.ToArray() ?? new ExpiredSubscription[0];
            
            return purchaseInfo;
        }

        /// <summary>
        /// With no timestamp, an active status (yes or tooManyDevices) becomes DateTime.MaxValue,
        /// meaning no expiry, and any other status becomes MinValue; with a timestamp,
        /// UnixTimeConverter does the conversion, for example 0 gives the Unix epoch.
        /// </summary>
        private static DateTime GetExpireDate(long? unixTimestamp, PurchaseInfoStatus purchaseInfoStatus)
        {
            var expire = DateTime.MinValue;

            if (unixTimestamp == null)
            {
                if (purchaseInfoStatus == PurchaseInfoStatus.yes || purchaseInfoStatus == PurchaseInfoStatus.tooManyDevices)
                {
                    expire = DateTime.MaxValue;
                }
            }
            else
            {
                expire = UnixTimeConverter.FromUnixTimestamp(unixTimestamp.Value);
            }

            return expire;
        }
    }
}
