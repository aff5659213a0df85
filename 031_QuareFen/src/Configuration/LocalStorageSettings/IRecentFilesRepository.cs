/*
 * Per-account access to local recent, cloud recent and cloud favorite data. Getters return each
 * part as a string or all of it as RecentData, and savers change RecentSettings through a
 * callback. It also exposes a Changed event.
 */
using System;

namespace QuareFen.Configuration.LocalStorageSettings;

public interface IRecentFilesRepository : IDisposable
{
    event EventHandler Changed;

    RecentData GetAllData(string account);
    string GetLocalRecentData(string account);
    string GetCloudRecentData(string account);
    string GetCloudFavoriteData(string account);
    void SaveLocalRecentData(string account, Action<RecentSettings> action);
    void SaveCloudRecentData(string account, Action<RecentSettings> action);
    void SaveCloudFavoriteData(string account, Action<RecentSettings> action);
}
