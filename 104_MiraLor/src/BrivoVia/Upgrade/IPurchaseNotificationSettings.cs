/*
 * Saved settings that hold a GA4 tracking ID, an activated process ID and a modification time. The
 * attribute generates repository extension methods named after the interface.
 */
#nullable enable

namespace MiraLor.BrivoVia.Upgrade
{
    using System;
    using QuareFen.Configuration.LocalStorageSettings;

    [GenerateSettingsRepositoryExtensionMethods(nameof(IPurchaseNotificationSettings))]
    public interface IPurchaseNotificationSettings : ISettings
    {
        string? GA4TrackingId { get; set; }

        int ActivatedProcessId { get; set; }

        DateTime Modified { get; set; }
    }
}
