using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.BrivoVia.Data;

namespace QuareFen.BrivoVia.Data
{
    /// <summary>
    /// A stored purchase. A missing feature list or subscription list is kept empty, never null.
    /// </summary>
    public class PurchaseInfoModel : IPurchaseInfo
    {
        public PurchaseInfoModel()
        {
        }

        public PurchaseInfoModel(PurchaseInfoStatus status, string planName, DateTime expires, IDictionary<string, string> features)
        {
            Status = status;
            PlanName = planName;
            Expires = expires;
            Features = new Dictionary<string, string>(features ?? new Dictionary<string, string>());
        }

        public PurchaseInfoStatus Status { get; set; } = PurchaseInfoStatus.Free;
        public string PlanName { get; set; } = string.Empty;
        public DateTime Expires { get; set; } = DateTime.MinValue;
        public Dictionary<string, string> Features { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> Available { get; set; } = new Dictionary<string, string>();
        public long StorageSize { get; set; }
        public int StorageTier { get; set; }
        public ExpiringSubscription[] ExpiringSubscriptions { get; set; } = new ExpiringSubscription[0];
        public ExpiredSubscription[] ExpiredSubscriptions { get; set; } = new ExpiredSubscription[0];
        public FullSlotsSubscription[] SubscriptionsWithFullSlots { get; set; } = new FullSlotsSubscription[0];

        IReadOnlyDictionary<string, string> IPurchaseInfo.Features => Features;
        IReadOnlyDictionary<string, string> IPurchaseInfo.Available => Available;
        IEnumerable<ExpiringSubscription> IPurchaseInfo.ExpiringSubscriptions => ExpiringSubscriptions;
        IEnumerable<ExpiredSubscription> IPurchaseInfo.ExpiredSubscriptions => ExpiredSubscriptions;
        IEnumerable<FullSlotsSubscription> IPurchaseInfo.SubscriptionsWithFullSlots => SubscriptionsWithFullSlots;
    }
}
