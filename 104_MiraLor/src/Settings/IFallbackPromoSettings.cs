/*
 * Persisted setting holding the UTC time the fallback promo was last displayed, marked for
 * generated repository extension methods.
 */
using System;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings;

[GenerateSettingsRepositoryExtensionMethods(nameof(IFallbackPromoSettings))]
public interface IFallbackPromoSettings : ISettings
{
    DateTime FallbackLastDisplayedUtc { get; set; }
}
