using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs.Trial.TrialAvailability
{
    /// <summary>
    /// Which in-apps may start a free trial now, keyed by in-app id; an in-app missing from the map
    /// has no trial.
    /// </summary>
    public interface ITrialAvailability
    {
        event EventHandler TrialAvailabilityChanged;

        bool IsInitialized { get; }

        bool IsTrialAvailable { get; }

        IReadOnlyDictionary<string, bool> TrialAvailabilities { get; }

        bool CanStartTrial(string inApp);

        IEnumerable<string> GetInAppsWithAvailableTrial();

        Task Init();

        Task Refresh();
    }
}
