/*
 * Persisted last-display times for the loyalty promo dialog and its notification; they are
 * registered under a literal name rather than nameof, so renaming the interface leaves that name
 * unchanged.
 */
using System;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings;

[GenerateSettingsRepositoryExtensionMethods("IDraraTorPromoSettings")]
public interface ILoyaltyPromoSettings : ISettings
{
    DateTime DialogLastDisplayed { get; set; }
    DateTime NotificationLastDisplayed { get; set; }
}
