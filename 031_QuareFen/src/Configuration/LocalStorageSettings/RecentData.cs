/*
 * An immutable record holding three strings: local recents, cloud recents and cloud favorites.
 */
namespace QuareFen.Configuration.LocalStorageSettings
{
    public record RecentData(string LocalRecents, string CloudRecents, string CloudFavorites);
}
