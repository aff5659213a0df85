using System;
using System.Collections.Generic;
using OfficeSuite.BrivoVia.Data;

namespace QuareFen.BrivoVia.Data
{
    /// <summary>
    /// A purchase as the account service or the store reports it: its status, plan and the features it grants.
    /// </summary>
    public interface IPurchaseInfo
    {
        PurchaseInfoStatus Status { get; }
        string PlanName { get; }
        DateTime Expires { get; }
        IReadOnlyDictionary<string, string> Features { get; }
        IReadOnlyDictionary<string, string> Available { get; }
        long StorageSize { get; }
        int StorageTier { get; }
        IEnumerable<ExpiringSubscription> ExpiringSubscriptions { get; }
        IEnumerable<ExpiredSubscription> ExpiredSubscriptions { get; }
        IEnumerable<FullSlotsSubscription> SubscriptionsWithFullSlots { get; }
    }
}
