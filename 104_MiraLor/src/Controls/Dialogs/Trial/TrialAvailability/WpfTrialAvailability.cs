/*
 * Works out, for each in-app product, whether a trial can be offered, and publishes the result
 * through the base class's SetTrialProperties. Init must run once: it subscribes to account,
 * in-app list, trial configuration, application mode and personal promo changes, and each of these
 * re-runs UpdateTrialAvailabilities, mostly through the dispatcher. An update picks the in-apps to
 * check and reuses the per-account cache while it is fresh and covers the same in-apps. Otherwise
 * it asks the checkout service (per device) and the account service (per account) which trials
 * were consumed. Each update starts a new cancellable operation, and a cancelled one publishes
 * nothing.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using MiraLor.EventArguments;
using MiraLor.Controls.Dialogs.Login.Bag;
using QuareFen.Threading.Tasks;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.Settings;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.Utils;
using MiraLor.WebServices;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Exceptions;
using OfficeSuite.TagManager.Trial;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs.Trial.TrialAvailability
{
    public class WpfTrialAvailability : TrialAvailabilityBase, ITrialAvailability
    {
        private readonly ITrialConfigurationProvider trialConfigProvider;
        private readonly IBrivoViaService brivoViaService;
        private readonly ICheckoutService checkoutService;
        private readonly IApplicationMode applicationMode;
        private readonly ITrialAvailabilityCache trialAvailabilityCache;
        private readonly IDispatcher dispatcher;
        private readonly IInApps inAppsProvider;
        private readonly IPersonalPromoAdmission personalPromoAdmission;
        private readonly IPersonalPromoMonitoring personalPromoMonitoring;
        private readonly IDeviceIdService deviceIdService;

        /// <summary>
        /// Set while Init is awaiting, so a second Init call that arrives before the first finishes
        /// is rejected too.
        /// </summary>
        private bool isInitializing;
        /// <summary>
        /// Set by SetTrialProperties; once any in-app reports a consumed trial,
        /// IsTrialAvailableCore returns false for every in-app.
        /// </summary>
        private bool hasConsumedAnyTrial;
        /// <summary>
        /// Hands each update a CancellationTokenSource; the token is checked between the remote
        /// calls in GetTrialStatuses.
        /// </summary>
        private CancelAndRestartOperation cancelAndRestartOperation;

        public WpfTrialAvailability(ITrialConfigurationProvider trialConfigProvider,
            IBrivoViaService brivoViaService,
            ICheckoutService checkoutService,
            IApplicationMode applicationMode,
            ITrialAvailabilityCache trialAvailabilityCache,
            IDispatcher dispatcher,
            ILogger logger,
            IInApps inAppsProvider,
            IPersonalPromoAdmission personalPromoAdmission,
            IPersonalPromoMonitoring personalPromoMonitoring,
            IDeviceIdService deviceIdService)
            : base(logger)
        {
            this.trialConfigProvider = trialConfigProvider;
            this.brivoViaService = brivoViaService;
            this.checkoutService = checkoutService;
            this.applicationMode = applicationMode;
            this.trialAvailabilityCache = trialAvailabilityCache;
            this.dispatcher = dispatcher;
            this.inAppsProvider = inAppsProvider;
            this.personalPromoAdmission = personalPromoAdmission;
            this.personalPromoMonitoring = personalPromoMonitoring;
            this.deviceIdService = deviceIdService;

            cancelAndRestartOperation = new CancelAndRestartOperation();
        }

        /// <summary>
        /// Subscribes before the first update, so changes that arrive during the initial fetch
        /// still trigger an update. The finally block marks the object initialized and raises
        /// OnInitialized even if that first update throws.
        /// </summary>
        public override async Task Init()
        {
            if (IsInitialized || isInitializing)
            {
                throw new InvalidOperationException("Init method must be called once.");
            }

            isInitializing = true;

            brivoViaService.UserInfoChanged += InstanceUserInfoChanged;
            inAppsProvider.Changed += InAppsChanged;
            trialConfigProvider.Changed += TrialConfigurationProviderChanged;
            applicationMode.ModeChanged += ApplicationMode_ModeChanged;

            try
            {
                await UpdateTrialAvailabilities(false);

                // Personal promo monitoring is started only in the free mode;
                // ApplicationMode_ModeChanged later starts or stops it when premium status flips.
                if (applicationMode.IsFree)
                {
                    new QuarefenRegistries().TryReadStartupDate(out DateTime startupDate);
                    personalPromoMonitoring.PromoAvailabilityChanged += PersonalPromoMonitoring_PromoAvailabilityChanged;
                    personalPromoMonitoring.Start(startupDate);
                }
            }
            finally
            {
                isInitializing = false;
                IsInitialized = true;
                OnInitialized();
            }
        }

        /// <summary>
        /// Does nothing before Init completes. InvokeFuncAsync yields a task of a task: the outer
        /// await waits for dispatching and the inner one waits for the forced update, which skips
        /// the cache freshness check.
        /// </summary>
        public override async Task Refresh()
        {
            if (!IsInitialized)
            {
                return;
            }

            await await dispatcher.InvokeFuncAsync(async () =>
            {
                await UpdateTrialAvailabilities(true);
            });
        }

        /// <summary>
        /// These async void handlers move the update onto the dispatcher and pass forceRefresh
        /// false, so a fresh cache can satisfy them.
        /// </summary>
        private async void InAppsChanged(object sender, EventArgs e)
        {
            await dispatcher.InvokeAsync(async () =>
            {
                await UpdateTrialAvailabilities(false);
            });
        }

        private async void TrialConfigurationProviderChanged(object sender, EventArgs e)
        {
            await dispatcher.InvokeAsync(async () =>
            {
                await UpdateTrialAvailabilities(false);
            });
        }

        private async void InstanceUserInfoChanged(object sender, UserInfoArgs e)
        {
            await dispatcher.InvokeAsync(async () =>
            {
                // Only a change of account matters; token or other user-info changes leave the
                // availability as it is.
                if (e.OldUser.Account != e.NewUser.Account)
                {
                    await UpdateTrialAvailabilities(false);
                }
            });
        }

        /// <summary>
        /// Unlike the other handlers, this one updates on the raising thread without the
        /// dispatcher. It reacts only when premium status or any premium feature changes.
        /// </summary>
        private async void ApplicationMode_ModeChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            if (e.OldMode.IsPremium != e.NewMode.IsPremium || e.OldMode.HasAnyProductPremiumFeature != e.NewMode.HasAnyProductPremiumFeature)
            {
                await UpdateTrialAvailabilities(false);

                if (e.OldMode.IsPremium != e.NewMode.IsPremium)
                {
                    if (e.NewMode.IsPremium)
                    {
                        personalPromoMonitoring.Stop();
                    }
                    else
                    {
                        new QuarefenRegistries().TryReadStartupDate(out DateTime startupDate);
                        personalPromoMonitoring.Start(startupDate);
                    }
                }
            }
        }

        private async void PersonalPromoMonitoring_PromoAvailabilityChanged(object sender, EventArgs e)
        {
            await dispatcher.InvokeAsync(async () =>
            {
                await UpdateTrialAvailabilities(false);
            });
        }

        private IEnumerable<string> GetInAppsFromCache()
        {
            return trialAvailabilityCache.GetTrialAvailabilities().Select(availability => availability.InApp);
        }

        private Dictionary<string, InAppTrialStatus> GetTrialStatusesFromCache(IEnumerable<string> inApps)
        {
            // Keeps only cached entries for the requested in-apps. ToDictionary throws if the
            // cache holds the same InApp twice.
            return trialAvailabilityCache.GetTrialAvailabilities()
                .Where(status => inApps.Contains(status.InApp))
                .ToDictionary(status => status.InApp, status => new InAppTrialStatus(status.IsTrialAvailable, status.IsTrialConsumed));
        }

        private async Task<Dictionary<string, bool>> GetTrialConsumptionsFromBrivoVia(User user, IEnumerable<string> inApps)
        {
            if (!user.IsLogged)
            {
                // Without a logged-in user, no in-app counts as consumed at the account level.
                return inApps.ToDictionary(inApp => inApp, inApp => false);
            }

            return await GetTrialConsumptionsFromBrivoVia(user.Account, user.Token, inApps);
        }

        /// <summary>
        /// Returns an empty list without calling the checkout service when no in-apps are given. An
        /// in-app is kept only if its plan is returned and has a nonzero TrialPeriod. For example,
        /// plans {a: 7, b: 0} for in-apps a, b, c yield [a].
        /// </summary>
        protected virtual async Task<List<string>> GetInAppsWithTrial(IEnumerable<string> inApps)
        {
            List<string> inAppsWithTrial = new List<string>();

            if (inApps.Any())
            {
                PlansInfo plans = await checkoutService.GetPlansInfo(inApps, null);
                inAppsWithTrial.AddRange(inApps.Where(inApp => plans.Plans.TryGetValue(inApp, out Plan plan) && plan.TrialPeriod != 0));
            }

            return inAppsWithTrial;
        }

        protected override bool IsTrialAvailableCore()
        {
            // For example, availabilities {a: true, b: false} give true, but not if any in-app has
            // a consumed trial; a null map gives false.
            return !hasConsumedAnyTrial && trialAvailabilitiesCache?.Any(trial => trial.Value) == true;
        }

        private async Task<Dictionary<string, bool>> GetTrialConsumptionsFromBrivoVia(string account, string token, IEnumerable<string> inApps)
        {
            // All requests are started before any is awaited, so they run concurrently. A
            // duplicate in-app makes Add throw, and any faulted request makes WhenAll throw.
            Dictionary<string, Task<bool>> trialTasks = new();

            foreach (string inApp in inApps)
            {
                Task<bool> trialTask = IsTrialConsumedForAccount(account, token, inApp);
                trialTasks.Add(inApp, trialTask);
            }

            await Task.WhenAll(trialTasks.Values);

            return trialTasks.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Result);
        }

        private async Task<bool> IsTrialConsumedForAccount(string account, string token, string inAppId)
        {
            // Passes CancellationToken.None, so these calls run to completion; the operation token
            // is checked only after they return.
            return await brivoViaService.Api.IsTrialConsumed(account, inAppId, token, CancellationToken.None);
        }

        private async Task UpdateTrialAvailabilities(bool forceRefresh = false)
        {
            CancellationTokenSource tokenSource = BeginOperation();

            try
            {
                // Order matters: the user check can clear the cache before the in-app set
                // comparison and ShouldRefresh read it.
                TrialConfiguration trialConfig = trialConfigProvider.GetTrialConfig();
                // With trials switched off or any premium feature present, the cache is emptied
                // and an empty map is published, which makes no trial available.
                if (!trialConfig.IsTrialEnabled || applicationMode.HasAnyProductPremiumFeature)
                {
                    trialAvailabilityCache.Clear();
                    SetTrialProperties(GetEmptyTrialStatuses());

                    return;
                }

                User user = brivoViaService.User;

                // Cache shouldn't override the data depending on the logged-in user
                string cachedUser = trialAvailabilityCache.GetUser();
                if (user.Account != cachedUser)
                {
                    trialAvailabilityCache.Clear();
                }

                IEnumerable<string> inApps = SelectInAppsForTrialCheck(trialConfig);

                Dictionary<string, InAppTrialStatus> trialStatuses;

                if (trialAvailabilityCache.HasData)
                {
                    IEnumerable<string> inAppsFromCache = GetInAppsFromCache();

                    // Compares the two sets in both directions, ignoring order. For example,
                    // cached {a, b} against current {a} clears the cache, so stale in-apps are
                    // never served.
                    if (inAppsFromCache.Except(inApps).Any() || inApps.Except(inAppsFromCache).Any())
                    {
                        trialAvailabilityCache.Clear();
                    }
                }

                // The cache is used unless a refresh is forced or ShouldRefresh says the cached
                // data for this account is out of date.
                if (!forceRefresh && !trialAvailabilityCache.ShouldRefresh(user.Account))
                {
                    trialStatuses = GetTrialStatusesFromCache(inApps);
                    SetTrialProperties(trialStatuses);

                    return;
                }

                try
                {
                    trialStatuses = await GetTrialStatuses(inApps, user, trialConfig, tokenSource.Token);
                    trialAvailabilityCache.Save(user.Account, trialStatuses);
                }
                catch (ServerUnavailableException ex)
                {
                    logger.LogInfo("Failed getting is trial consumed with Exception:", ex);

                    if (trialAvailabilityCache.HasData)
                    {
                        trialStatuses = GetTrialStatusesFromCache(inApps);
                    }
                    else
                    {
                        trialStatuses = GetDefaultAvailability(inApps);
                    }
                }
                catch (OperationCanceledException ex)
                {
                    logger.LogWarn("Getting trial availability canceled:", ex);
                    // Returns without publishing, so the properties set by other updates are left
                    // untouched.
                    return;
                }
                catch (Exception ex)
                {
                    logger.LogWarn("Failed getting is trial consumed with Exception:", ex);
                    // Any other failure makes all requested in-apps unavailable but not consumed,
                    // and the cache is not saved.
                    trialStatuses = GetDefaultAvailability(inApps);
                }

                SetTrialProperties(trialStatuses);
            }
            finally
            {
                // Runs on every exit path, including the early returns and the cancelled case.
                EndOperation(tokenSource);
            }
        }

        private async Task<Dictionary<string, InAppTrialStatus>> GetTrialStatuses(IEnumerable<string> inApps, User user, TrialConfiguration trialConfig, CancellationToken token)
        {
            // In standalone mode only the configured in-app is checked; SelectInAppsForTrialCheck
            // has already reduced inApps to that same in-app.
            if (trialConfig.StandaloneTrial.IsEnabled)
            {
                return await GetStandaloneTrialAvailability(trialConfig.StandaloneTrial.InApp, user, token);
            }

            return await GetSubscriptionTrialAvailabilities(inApps, user, token);
        }

        private async Task<Dictionary<string, InAppTrialStatus>> GetSubscriptionTrialAvailabilities(IEnumerable<string> inApps, User user, CancellationToken token)
        {
            List<string> inAppsWithTrial = await GetInAppsWithTrial(inApps);
            List<string> inAppsWithoutTrial = inApps.Except(inAppsWithTrial).ToList();

            if (!inAppsWithTrial.Any())
            {
                // When no plan offers a trial, no consumption query is made and every in-app is
                // unavailable.
                return GetDefaultAvailability(inApps);
            }

            Dictionary<string, bool> trialConsumptionsFromStore = await checkoutService.IsTrialConsumed(deviceIdService.GetDeviceId(), inAppsWithTrial);

            token.ThrowIfCancellationRequested();

            Dictionary<string, bool> trialConsumptionsFromBrivovia = await GetTrialConsumptionsFromBrivoVia(user, inAppsWithTrial);

            token.ThrowIfCancellationRequested();

            Dictionary<string, InAppTrialStatus> trialAvailability = new Dictionary<string, InAppTrialStatus>();

            foreach (string inApp in inAppsWithTrial)
            {
                // Consumed if either the device-level store answer or the account answer says so.
                // For example, store false and account true gives consumed and unavailable.
                // Indexing throws if either service omits an in-app.
                bool isTrialConsumed = trialConsumptionsFromStore[inApp] || trialConsumptionsFromBrivovia[inApp];
                bool isTrialAvailable = !isTrialConsumed;

                trialAvailability.Add(inApp, new InAppTrialStatus(isTrialAvailable, isTrialConsumed));
            }

            foreach (string inappWithoutTrial in inAppsWithoutTrial)
            {
                // In-apps without a trial are marked not consumed, so they never set
                // hasConsumedAnyTrial.
                trialAvailability.Add(inappWithoutTrial, new InAppTrialStatus(isAvailable: false, isConsumed: false));
            }

            return trialAvailability;
        }

        private Dictionary<string, InAppTrialStatus> GetDefaultAvailability(IEnumerable<string> inApps)
        {
            // Distinct keeps ToDictionary from throwing when the same in-app appears twice.
            return inApps.Distinct().ToDictionary(inApp => inApp, inApp => new InAppTrialStatus(isAvailable: false, isConsumed: false));
        }

        private void SetTrialProperties(Dictionary<string, InAppTrialStatus> trialAvailabilities)
        {
            // For example, {a: consumed, b: available} sets the flag, so IsTrialAvailableCore is
            // false even though b alone would be available.
            hasConsumedAnyTrial = trialAvailabilities.Values.Any(trialStatus => trialStatus.IsConsumed);
            base.SetTrialProperties(trialAvailabilities.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.IsAvailable));
        }

        private IEnumerable<string> SelectInAppsForTrialCheck(TrialConfiguration trialConfig)
        {
            IEnumerable<string> selectedInApps;

            if (trialConfig.StandaloneTrial.IsEnabled)
            {
                selectedInApps = new[] { trialConfig.StandaloneTrial.InApp };
            }
            else
            {
                IEnumerable<string> inApps = inAppsProvider.InApps();
                string featuredInApp = inAppsProvider.GetFeaturedInApp();

                selectedInApps = SelectPlanInAppsForTrialCheck(
                    personalPromoAdmission.HasPersonalPromo,
                    inApps, 
                    featuredInApp
                    );
            }

            return selectedInApps;
        }

        /// <summary>
        /// With a personal promo, only the featured in-app is checked, even if it is null or absent
        /// from inApps.
        /// </summary>
        private IEnumerable<string> SelectPlanInAppsForTrialCheck(bool hasPersonalPromo, IEnumerable<string> inApps, string featuredInApp)
        {
            // If the user has a Personal promo, we need to show a trial only a plan featured in a promo discount
            // the featuredInApp is the plan featured in a promo discount
            if (hasPersonalPromo)
            {
                return new[] { featuredInApp };
            }

            return inApps;
        }

        private CancellationTokenSource BeginOperation()
        {
            return cancelAndRestartOperation.BeginOperation();
        }

        private void EndOperation(CancellationTokenSource cancellationTokenSource)
        {
            cancelAndRestartOperation.EndOperation(cancellationTokenSource);
        }

        private async Task<Dictionary<string, InAppTrialStatus>> GetStandaloneTrialAvailability(string trialInApp, User user, CancellationToken token)
        {
            bool isTrialConsumed;
            // A logged-in user is checked against the account with its token; otherwise the
            // overload that takes only the in-app is used. Both honour the operation token.
            if (user.IsLogged)
            {
                isTrialConsumed = await brivoViaService.Api.IsTrialConsumed(user.Account, trialInApp, user.Token, token);
            }
            else
            {
                isTrialConsumed = await brivoViaService.Api.IsTrialConsumed(trialInApp, token);
            }

            bool isTrialAvailable = !isTrialConsumed;

            return new Dictionary<string, InAppTrialStatus> { { trialInApp, new InAppTrialStatus(isTrialAvailable, isTrialConsumed) } };
        }

        private Dictionary<string, InAppTrialStatus> GetEmptyTrialStatuses()
        {
            // An empty map clears hasConsumedAnyTrial and gives the base class no available
            // trials.
            return new();
        }
    }
}
