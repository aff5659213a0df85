/*
 * A stored purchase record for one in-app id. It holds status, expiry, plan name, storage size,
 * tier and title, plus two IFeature collections, Features and Available.
 */
using QuareFen.Configuration;
using OfficeSuite.BrivoVia.Data;
using MiraLor.WindowsStore.Settings;
using System;

namespace MiraLor.Settings.UWP
{
    public interface IPurchaseInfoSettings
    {
        string InAppId { get; set; }

        PurchaseInfoStatus Status { get; set; }

        DateTime Expires { get; set; }

        string PlanName { get; set; }

        long StorageSize { get; set; }

        int StorageTier { get; set; }

        string StorageTitle { get; set; }

        IItemCollection<IFeature> Features { get; }

        IItemCollection<IFeature> Available { get; }
    }
}
