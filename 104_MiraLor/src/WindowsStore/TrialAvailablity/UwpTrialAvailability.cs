/*
 * Works out which in-app products can currently offer a trial in the Microsoft Store and publishes
 * the result through the base class's SetTrialProperties. Init must run exactly once: it
 * subscribes to in-app list changes and premium-mode changes, then performs the first lookup.
 * Every path (initial load, Refresh, either event) ends in UpdateTrialAvailabilitiesAsync. That
 * method wraps each lookup in a CancelAndRestartOperation token so a lookup can be abandoned
 * before its result is applied. Premium users skip the store query and get an empty map.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Threading.Tasks;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.TagManager.Providers.InApps;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.WindowsStore.TrialAvailablity
{
    public class UwpTrialAvailability : TrialAvailabilityBase, ITrialAvailability
    {
        private readonly IMicrosoftStore microsoftStore;
        private readonly IInApps inAppsProvider;
        private readonly IApplicationMode applicationMode;
        private readonly IDispatcher dispatcher;

        private bool isInitializing;
        /// <summary>
        /// Snapshot of the provider's in-app ids used both as the store query and as the baseline
        /// for change detection.
        /// </summary>
        private HashSet<string> inApps;

        private CancelAndRestartOperation cancelAndRestartOperation;

        public UwpTrialAvailability(
            IMicrosoftStore microsoftStore,
            IInApps inAppsProvider,
            IApplicationMode applicationMode,
            IDispatcher dispatcher,
            ILogger logger)
            : base(logger)
        {
            this.microsoftStore = microsoftStore;
            this.inAppsProvider = inAppsProvider;
            this.applicationMode = applicationMode;
            this.dispatcher = dispatcher;
            inApps = inAppsProvider.InApps().ToHashSet();
            trialAvailabilitiesCache = new Dictionary<string, bool>();

            cancelAndRestartOperation = new CancelAndRestartOperation();
        }

        public override async Task Init()
        {
            // Also rejects a second call made while the first is still awaiting, which is why
            // isInitializing is tracked separately from IsInitialized.
            if (IsInitialized || isInitializing)
            {
                throw new InvalidOperationException($"{nameof(Init)} method must be called once.");
            }

            isInitializing = true;

            // Handlers are attached before the first lookup, so a change that arrives during it
            // triggers a second update.
            inAppsProvider.Changed += InAppsChanged;
            applicationMode.ModeChanged += ApplicationMode_ModeChanged;

            try
            {
                await UpdateTrialAvailabilitiesAsync();
            }
            finally
            {
                // Runs even if the first update failed, so callers waiting on initialization are
                // always released.
                IsInitialized = true;
                isInitializing = false;
                OnInitialized();
            }
        }

        public override async Task Refresh()
        {
            // Before Init finishes, Refresh does nothing rather than starting a lookup.
            if (!IsInitialized)
            {
                return;
            }

            // The dispatcher call yields a Task<Task>; the outer await waits for the lambda to be
            // dispatched, the inner one for the update itself to finish.
            await await dispatcher.InvokeFuncAsync<Task>(
                async () =>
                {
                    await UpdateTrialAvailabilitiesAsync();
                });
        }

        private async void InAppsChanged(object sender, EventArgs e)
        {
            HashSet<string> inAppsUpdated = inAppsProvider.InApps().ToHashSet();
            // Only a real change in membership triggers a new store query; a reordered or
            // duplicated list from the provider does not.
            if (AreDifferent(inApps, inAppsUpdated))
            {
                inApps = inAppsUpdated;
                await UpdateTrialAvailabilitiesAsync();
            }
        }

        private bool AreDifferent(HashSet<string> oldInApps, HashSet<string> newInApps)
        {
            // Symmetric set difference: for old {a,b} and new {b,c}, "c" is in new only, so the
            // sets differ; {a,b} against {b,a} gives two empty differences and returns false.
            return newInApps.Except(oldInApps).Any() || oldInApps.Except(newInApps).Any();
        }

        private async void ApplicationMode_ModeChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            // Only a switch into or out of premium matters, since that is what decides between an
            // empty map and a store query.
            if (e.OldMode.IsPremium != e.NewMode.IsPremium)
            {
                await UpdateTrialAvailabilitiesAsync();
            }
        }

        private async Task UpdateTrialAvailabilitiesAsync()
        {
            CancellationTokenSource cancellationTokenSource = BeginOperation();

            try
            {
                if (applicationMode.IsPremium)
                {
                    // Premium users get an empty map, so no product reports a trial.
                    SetTrialProperties(new Dictionary<string, bool>());
                }
                else
                {
                    IReadOnlyDictionary<string, bool> trialAvailabilities = await microsoftStore.IsTrialAvailableAsync(inApps);

                    // If the token was cancelled while the store call ran, the result is dropped
                    // here instead of overwriting newer data.
                    cancellationTokenSource.Token.ThrowIfCancellationRequested();

                    SetTrialProperties(trialAvailabilities);
                }
            }
            catch (OperationCanceledException ex)
            {
                logger.LogWarn("Getting trial availability canceled:", ex);
            }
            catch (Exception ex)
            {
                logger.LogError("Application mode changed. Failed getting trial availabilities for Microsoft Store", ex);
            }
            finally
            {
                // Ends the operation even after cancellation or failure.
                EndOperation(cancellationTokenSource);
            }
        }

        private CancellationTokenSource BeginOperation()
        {
            return cancelAndRestartOperation.BeginOperation();
        }

        private void EndOperation(CancellationTokenSource cancellationTokenSource)
        {
            cancelAndRestartOperation.EndOperation(cancellationTokenSource);
        }
    }
}
