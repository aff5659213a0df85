#nullable enable

namespace MiraLor.BrivoVia.Upgrade
{
    using System;
    using QuareFen.Configuration.LocalStorageSettings;

    /// <summary>
    /// Checkout details kept so an abandoned purchase can be resumed or reported.
    /// </summary>
    [GenerateSettingsRepositoryExtensionMethods(nameof(IAbandonedPurchaseSettings))]
    public interface IAbandonedPurchaseSettings : ISettings
    {
        string? DiscountCode { get; set; }

        string? AbTestGroup { get; set; }

        string? Flow { get; set; }

        string? InApp { get; set; }

        /// <summary>
        /// The cart's add-ons, comma-separated.
        /// </summary>
        string? AddOns { get; set; }

        /// <summary>
        /// The add-ons the user had selected in the cart, comma-separated.
        /// </summary>
        string? SelectedAddOns { get; set; }

        bool HasTrial { get; set; }

        /// <summary>
        /// Process name and id identify which running instance stored these values.
        /// </summary>
        string? ProcessName { get; set; }

        int ProcessId { get; set; }

        DateTime Modified { get; set; }
    }
}
