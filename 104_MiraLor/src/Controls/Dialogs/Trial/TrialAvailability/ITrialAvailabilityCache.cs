/*
 * Caches in-app trial statuses saved with an account ID. ShouldRefresh checks the cache against
 * the current account, and GetUser returns the cached user.
 */
using System.Collections.Generic;
using MiraLor.Settings;

namespace MiraLor.Controls.Dialogs.Trial.TrialAvailability
{
    public interface ITrialAvailabilityCache
    {
        bool HasData { get; }

        IReadOnlyList<InAppTrialAvailabilitySettings> GetTrialAvailabilities();

        void Save(string accountId, Dictionary<string, InAppTrialStatus> inAppTrialStatuses);
        bool ShouldRefresh(string currentAccountId);

        void Clear();
        string GetUser();
    }
}
