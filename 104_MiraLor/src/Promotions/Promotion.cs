using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MiraLor.Promotions
{
    /// <summary>
    /// A promotion as kept in the user's promotions file: what the service sent, plus whether it was
    /// presented and how often it was viewed here.
    /// </summary>
    [DataContract(Name = "Promotion", Namespace = "http://vendor.example")]
    public class Promotion
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public PromotionPayload Payload { get; set; }

        [DataMember]
        public DateTime ActiveFromUtc { get; set; }

        [DataMember]
        public DateTime ActiveToUtc { get; set; }

        [DataMember]
        public IEnumerable<PromotionGroup> PromotionGroups { get; set; } = Array.Empty<PromotionGroup>();

        [DataMember]
        public bool DisplayInNotificationPanel { get; set; }

        /// <summary>
        /// Zero or less: no limit.
        /// </summary>
        [DataMember]
        public int MaximumCountOfViews { get; set; }

        [DataMember]
        public int CountOfViews { get; set; }

        [DataMember]
        public bool IsPresented { get; set; }
    }

    /// <summary>
    /// The promotion's content and the rules of whom it is shown to.
    /// </summary>
    [DataContract(Name = "PromotionPayload", Namespace = "http://vendor.example")]
    public class PromotionPayload
    {
        [DataMember]
        public string NotificationTitle { get; set; }

        [DataMember]
        public string NotificationContent { get; set; }

        [DataMember]
        public string ActionText { get; set; }

        [DataMember]
        public string ActionUrl { get; set; }

        /// <summary>
        /// The toast's image, downloaded beside the promotions under the promotion's id.
        /// </summary>
        [DataMember]
        public string ToastImageUrl { get; set; }

        /// <summary>
        /// Null: shown whatever the build.
        /// </summary>
        [DataMember]
        public Version BuildNumber { get; set; }

        /// <summary>
        /// How the running build compares to BuildNumber for the promotion to be shown.
        /// </summary>
        [DataMember]
        public ComparisonOperator VisibleIf { get; set; }

        /// <summary>
        /// Blank: shown in no particular edition.
        /// </summary>
        [DataMember]
        public string Edition { get; set; }
    }

    /// <summary>
    /// What a promotions sync left: the promotions now stored, and the stored ones the service no longer sends.
    /// </summary>
    public class PromoSyncResult
    {
        public PromoSyncResult(IEnumerable<Promotion> downloadedPromotions, IEnumerable<Promotion> obsoletePromotions)
        {
            DownloadedPromotions = downloadedPromotions;
            ObsoletePromotions = obsoletePromotions;
        }

        public IEnumerable<Promotion> DownloadedPromotions { get; }

        public IEnumerable<Promotion> ObsoletePromotions { get; }
    }
}
