/*
 * Decides whether to offer an upgrade from in-app statuses cached as JSON in ICacheRepository.
 * LoadAndCacheCanOfferPricingPlans picks the two personal plans, asks the BrivoVia API which of
 * their in-app names can be offered, and stores the answer. CalculateIsUpgradeAvailable and
 * GetInAppStatuses read that cache back. The two subclasses load plan configuration lazily from a
 * provider, and clear the cache when the provider reports a different configuration, so the cache
 * reads as invalid until it is loaded again.
 */
using QuareFen.BrivoVia;
using MiraLor.AppMode;
using Newtonsoft.Json;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data.InApps;
using OfficeSuite.TagManager.Data.Xml;
using OfficeSuite.TagManager.Synchronizer;
using SynchronizerApp.TagManager;
using Synchronizer.Storage.Contracts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SynchronizerApp.Services
{
    public abstract class UpgradeService : IUpgradeService
    {
        /// <summary>
        /// Protected so the subclasses can clear the cached statuses when their configuration
        /// changes.
        /// </summary>
        protected readonly ICacheRepository cacheRepository;
        private readonly IBrivoViaService brivoViaService;
        private readonly IApplicationMode appMode;
        private readonly SemaphoreSlim semaphore;

        public UpgradeService(
            IBrivoViaService brivoViaService,
            ICacheRepository cacheRepository,
            IApplicationMode appMode)
        {
            this.brivoViaService = brivoViaService;
            this.cacheRepository = cacheRepository;
            this.appMode = appMode;

            // One slot, so only one load runs at a time; a second caller waits until the first
            // releases.
            semaphore = new SemaphoreSlim(1, 1);
        }

        public async Task LoadAndCacheCanOfferPricingPlans(CancellationToken ct)
        {
            await semaphore.WaitAsync();
            try
            {
                // Reset the cache to unknown value.
                cacheRepository.SetInAppStatuses(null);

                // When the user is logged out, the cache is left cleared, and every reader treats
                // that as no statuses.
                if (brivoViaService.User.IsLogged)
                {
                    var (yearlyPlan, monthlyPlan) = GetPersonalPlans();

                    // The list always holds each plan's YearlyInApp; monthly names are added only
                    // when not blank, giving two to four names. For example, if only the second
                    // plan has a monthly name, three names are sent.
                    var inAppNames = new List<string>()
                    {
                        yearlyPlan.YearlyInApp, monthlyPlan.YearlyInApp
                    };
                    if (!string.IsNullOrWhiteSpace(yearlyPlan.MonthlyInApp))
                    {
                        inAppNames.Add(yearlyPlan.MonthlyInApp);
                    }

                    if (!string.IsNullOrWhiteSpace(monthlyPlan.MonthlyInApp))
                    {
                        inAppNames.Add(monthlyPlan.MonthlyInApp);
                    }

                    // If the API call throws, the exception is dropped and the cache stays cleared
                    // from the reset above.
                    try
                    {
                        var inAppStatuses = await brivoViaService.Api.CanOfferPricingPlans(
                            brivoViaService.User.Account,
                            brivoViaService.User.Token,
                            inAppNames,
                            ct);

                        // The whole status dictionary is stored as one JSON string, which
                        // GetInAppStatuses parses back.
                        cacheRepository.SetInAppStatuses(JsonConvert.SerializeObject(inAppStatuses));
                    }
                    catch
                    {
                    }
                }
            }
            finally
            {
                // Released in finally so a failed load cannot block later loads.
                semaphore.Release();
            }
        }

        public bool CalculateIsUpgradeAvailable()
        {
            // Runs first because WebUpgradePlanAvailable in the subclasses reads the configuration
            // field without a null check.
            LoadSynchronizerConfigurationIfNeeded();

            if (!brivoViaService.User.IsLogged)
            {
                return false;
            }

            // Free mode offers an upgrade without consulting the cached statuses.
            if (appMode.IsFree)
            {
                return true;
            }

            var allStatuses = GetInAppStatuses();

            // An empty or cleared cache means no upgrade is offered.
            if (allStatuses.Count == 0)
            {
                return false;
            }

            // If any name has status "upgrade" and its first subscription came from one of the two
            // listed origins, the answer comes only from the configuration flag. For example, { a:
            // "no", b: "upgrade" with origin "admin" } returns WebUpgradePlanAvailable.
            if (allStatuses.Any(x => x.Value.Status == "upgrade" && IsFromQuarefenStore(x.Value.Subscriptions)))
            {
                return WebUpgradePlanAvailable();
            }

            // Otherwise any status other than "no" offers an upgrade; { a: "no", b: "yes" }
            // returns true.
            return allStatuses.Any(x => x.Value.Status != "no");
        }

        public bool IsCanOfferUpgradeCacheValid()
        {
            string? statuses = cacheRepository.GetInAppStatuses();

            // A null or empty string counts as invalid; the content is not parsed here.
            return !string.IsNullOrEmpty(statuses);
        }

        public Dictionary<string, InAppStatus> GetInAppStatuses()
        {
            var cacheStatuses = cacheRepository.GetInAppStatuses();
            // A cleared cache gives an empty dictionary, not null.
            if (cacheStatuses is null)
            {
                return new Dictionary<string, InAppStatus>();
            }

            var allStatuses = JsonConvert.DeserializeObject<Dictionary<string, InAppStatus>>(cacheStatuses)!;

            return allStatuses;
        }

        public abstract (PlanInfo, PlanInfo) GetPersonalPlans();

        /// <summary>
        /// Takes the "Personal" plans sorted by Level, lowest first. If the configuration does not
        /// have exactly two of them, the defaults are used instead. For example, three configured
        /// personal plans switch to the defaults. The defaults must hold at least two personal
        /// plans, or ElementAt throws.
        /// </summary>
        protected (PlanInfo, PlanInfo) GetPersonalPlans(IEnumerable<PlanInfo> configPlans, IEnumerable<PlanInfo> defaultPlans)
        {
            var personalPlans = configPlans
                .Where(plan => plan.Type == "Personal")
                .OrderBy(plan => plan.Level);

            if (personalPlans.Count() != 2)
            {
                personalPlans = defaultPlans
                    .Where(plan => plan.Type == "Personal")
                    .OrderBy(plan => plan.Level);
            }

            var plan1 = personalPlans.ElementAt(0);
            var plan2 = personalPlans.ElementAt(1);

            return (plan1, plan2);
        }

        protected abstract void LoadSynchronizerConfigurationIfNeeded();

        protected abstract bool WebUpgradePlanAvailable();

        /// <summary>
        /// Reads only the first subscription's Origin; a null or empty array, or a null origin,
        /// gives false.
        /// </summary>
        private bool IsFromQuarefenStore(Subscription[]? subscriptions)
        {
            string? origin = subscriptions?.FirstOrDefault()?.Origin;

            return origin is "web_paypal" or "admin";
        }
    }

    /// <summary>
    /// Draws plans and the web-upgrade flag from the Microsoft Store configuration provider.
    /// </summary>
    public class UwpUpgradeService : UpgradeService
    {
        private readonly IMicrosoftStoreSynchronizerMTMConfigProvider synchronizerConfigProvider;

        /// <summary>
        /// Null until first needed; filled lazily and replaced by
        /// SynchronizerConfigProviderChanged.
        /// </summary>
        private UwpSynchronizerConfiguration? synchronizerConfiguration;

        public UwpUpgradeService(
            IMicrosoftStoreSynchronizerMTMConfigProvider synchronizerConfigProvider,
            IBrivoViaService brivoViaService,
            ICacheRepository cacheRepository,
            IApplicationMode appMode)
            : base(brivoViaService, cacheRepository, appMode)
        {
            this.synchronizerConfigProvider = synchronizerConfigProvider;
            // Subscribes for the object's lifetime so every configuration change can reset the
            // status cache.
            this.synchronizerConfigProvider.Changed += SynchronizerConfigProviderChanged;
        }

        public override (PlanInfo, PlanInfo) GetPersonalPlans()
        {
            LoadSynchronizerConfigurationIfNeeded();

            // Loading first ensures the field is set before it is dereferenced.
            var configPlans = synchronizerConfiguration!.Plans.ToList();

            return GetPersonalPlans(configPlans, UwpSynchronizerConfiguration.Default.Plans);
        }

        protected override void LoadSynchronizerConfigurationIfNeeded()
        {
            // Asks the provider only while the field is null; if the provider returns null, the
            // next call asks again.
            synchronizerConfiguration ??= synchronizerConfigProvider.GetSynchronizerConfiguration()!;
        }

        protected override bool WebUpgradePlanAvailable()
        {
            return synchronizerConfiguration!.WebUpgradePlanAvailable;
        }

        private void SynchronizerConfigProviderChanged(object? sender, EventArgs e)
        {
            var newConfiguration = synchronizerConfigProvider.GetSynchronizerConfiguration();

            // When the configuration is unchanged, the cache is kept.
            if (newConfiguration != synchronizerConfiguration)
            {
                synchronizerConfiguration = newConfiguration;

                // Clearing the statuses makes IsCanOfferUpgradeCacheValid false, so statuses for
                // the new plans must be loaded again.
                cacheRepository.SetInAppStatuses(null);
            }
        }
    }

    /// <summary>
    /// Same flow as UwpUpgradeService, but reads from the WPF configuration provider and its
    /// default plans.
    /// </summary>
    public class WpfUpgradeService : UpgradeService
    {
        private readonly MiraLor.TagManager.Providers.IWpfSynchronizerConfigProvider synchronizerConfigProvider;

        private WpfSynchronizerConfiguration? synchronizerConfiguration;

        public WpfUpgradeService(
            MiraLor.TagManager.Providers.IWpfSynchronizerConfigProvider synchronizerConfigProvider,
            IBrivoViaService brivoViaService,
            ICacheRepository cacheRepository,
            IApplicationMode appMode)
            : base(brivoViaService, cacheRepository, appMode)
        {
            this.synchronizerConfigProvider = synchronizerConfigProvider;
            this.synchronizerConfigProvider.Changed += SynchronizerConfigProviderChanged;
        }

        public override (PlanInfo, PlanInfo) GetPersonalPlans()
        {
            LoadSynchronizerConfigurationIfNeeded();

            var configPlans = synchronizerConfiguration!.Plans.ToList();

            return GetPersonalPlans(configPlans, WpfSynchronizerConfiguration.Default.Plans);
        }

        protected override void LoadSynchronizerConfigurationIfNeeded()
        {
            // Queried only while the field is null; a later Changed event replaces the value.
            synchronizerConfiguration ??= synchronizerConfigProvider.GetSynchronizerConfiguration()!;
        }

        protected override bool WebUpgradePlanAvailable()
        {
            return synchronizerConfiguration!.WebUpgradePlanAvailable;
        }

        private void SynchronizerConfigProviderChanged(object? sender, EventArgs e)
        {
            var newConfiguration = synchronizerConfigProvider.GetSynchronizerConfiguration();

            if (newConfiguration != synchronizerConfiguration)
            {
                synchronizerConfiguration = newConfiguration;

                // Clears the statuses when the configuration differs, so they must be fetched
                // again for the new plans.
                cacheRepository.SetInAppStatuses(null);
            }
        }
    }
}
