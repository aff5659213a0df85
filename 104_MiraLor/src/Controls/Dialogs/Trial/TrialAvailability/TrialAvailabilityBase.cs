using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.Controls.Dialogs.Trial.TrialAvailability
{
    /// <summary>
    /// Holds the last published trial map and raises TrialAvailabilityChanged when a subclass
    /// publishes a new one; the subclasses decide where the map comes from.
    /// </summary>
    public abstract class TrialAvailabilityBase
    {
        protected readonly ILogger logger;
        protected IReadOnlyDictionary<string, bool> trialAvailabilitiesCache;

        protected TrialAvailabilityBase(ILogger logger)
        {
            this.logger = logger;
        }

        public event EventHandler TrialAvailabilityChanged;

        public event EventHandler Initialized;

        public bool IsInitialized { get; protected set; }

        public bool IsTrialAvailable => IsTrialAvailableCore();

        public IReadOnlyDictionary<string, bool> TrialAvailabilities => trialAvailabilitiesCache ?? new Dictionary<string, bool>();

        public abstract Task Init();

        public abstract Task Refresh();

        public bool CanStartTrial(string inApp)
        {
            return inApp != null && TrialAvailabilities.TryGetValue(inApp, out bool isAvailable) && isAvailable;
        }

        public IEnumerable<string> GetInAppsWithAvailableTrial()
        {
            return TrialAvailabilities.Where(trial => trial.Value).Select(trial => trial.Key).ToList();
        }

        protected virtual bool IsTrialAvailableCore()
        {
            return trialAvailabilitiesCache?.Any(trial => trial.Value) == true;
        }

        protected void SetTrialProperties(IReadOnlyDictionary<string, bool> trialAvailabilities)
        {
            trialAvailabilitiesCache = trialAvailabilities;
            TrialAvailabilityChanged?.Invoke(this, EventArgs.Empty);
        }

        protected void OnInitialized()
        {
            Initialized?.Invoke(this, EventArgs.Empty);
        }
    }
}
