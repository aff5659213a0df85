/*
 * Persists when a banner was last closed, under the "PdfExtra.IBannerSettings" settings category.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Controls.FileMenuWindow.Banners
{
    [GenerateSettingsRepositoryExtensionMethods("PdfExtra.IBannerSettings")]
    public interface IBannerSettings : ISettings
    {
        System.DateTime BannerClosedDateTime { get; set; }
    }
}
