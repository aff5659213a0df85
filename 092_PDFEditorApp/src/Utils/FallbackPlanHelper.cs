/*
 * Decides which fallback step follows a declined purchase: "OneOffPlan" or
 * "FreeTrialFallbackPlan". The free-trial variant is possible only when the featured in-app has a
 * trial and the old flow is off. Between those two, a persisted counter alternates runs of
 * free-trial turns and one-off turns.
 */
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Settings;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.Utils;
using OfficeSuite;
using OfficeSuite.TagManager.PDFExtra;
using PDFEditorApp.Dialogs.MultiplePlans;

namespace PDFEditorApp.Utils
{
    internal class FallbackPlanHelper
    {
        private readonly bool isUltimateTrialAvailable;
        private readonly FallbackPlanConfiguration fallbackPlanConfiguration;

        public FallbackPlanHelper(ITrialAvailability trialAvailability, IFeaturedInApp inAppsProvider,
            IFallbackPlanConfigProvider fallbackPlanConfigProvider)
        {
            var operation = inAppsProvider.GetFeaturedInApp();
            // TryGetValue leaves the flag false when the featured in-app has no entry.
            trialAvailability.TrialAvailabilities.TryGetValue(operation, out isUltimateTrialAvailable);
            fallbackPlanConfiguration = fallbackPlanConfigProvider.GetFallbackPlanConfig();
        }

        public string GetFallbackPlanStep()
        {
            // Short-circuit evaluation means the persisted counter advances only when the first
            // two conditions did not already choose the one-off step.
            return !isUltimateTrialAvailable || fallbackPlanConfiguration.UseOldFallbackFlow || ItIsOneOffTurn()
                ? "OneOffPlan"
                : "FreeTrialFallbackPlan";
        }

        private bool ItIsOneOffTurn()
        {
            // Positive values count remaining one-off turns, negative values count remaining
            // free-trial turns, and 0 means no cycle has started yet.
            var remainingTurns = OfficeSuiteConfiguration.Module.ReadOnly.PDFExtraApp.RemainingOneOffFallbacks;
            if (remainingTurns == 0)
            {
                // For example, InitialFreeTrialFallbackShowCount 2, OneOffFallbackFrequency 1 and
                // FreeTrialFallbackFrequency 3 give: free trial, free trial, one-off, then three
                // free-trial turns, one one-off turn, and so on.
                remainingTurns = -fallbackPlanConfiguration.InitialFreeTrialFallbackShowCount;
            }

            bool isOneOffTurn;
            if (remainingTurns > 0)
            {
                isOneOffTurn = true;
                remainingTurns--;
                if (remainingTurns == 0)
                {
                    remainingTurns = -fallbackPlanConfiguration.FreeTrialFallbackFrequency;
                }
            }
            else
            {
                isOneOffTurn = false;
                remainingTurns++;
                if (remainingTurns == 0)
                {
                    remainingTurns = fallbackPlanConfiguration.OneOffFallbackFrequency;
                }
            }

            // The write is queued through OpenAsync and not awaited before the result is returned.
            OfficeSuiteConfiguration.Module.OpenAsync(settings => { settings.PDFExtraApp.RemainingOneOffFallbacks = remainingTurns; });
            return isOneOffTurn;
        }
    }
}
