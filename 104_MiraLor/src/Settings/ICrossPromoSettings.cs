/*
 * Local-storage settings for the cross-promo prompt; the attribute asks for generated repository
 * extension methods under this name.
 */
using System;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("ICrossPromoSettings")]
    public interface ICrossPromoSettings : ISettings
    {
        bool GotItClicked { get; set; }
        DateTime LastTimeAutoDisplayed { get; set; }
    }
}
