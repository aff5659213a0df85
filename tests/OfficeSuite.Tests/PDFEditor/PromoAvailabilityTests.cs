using System;
using System.Collections.Generic;
using System.IO;
using CommonServiceLocator;
using MiraLor.AppMode;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.GarnoVia.Types;
using OfficeSuite.Tests.AppMode;
using PDFEditor.Apps.Common.Utils;
using PDFEditorApp.InApps;
using PDFEditorApp.TagManager;
using QuareFen.BrivoVia.Data;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Platform;
using QuareFen.Windows;
using Unity;
using Unity.ServiceLocation;
using Xunit;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using Newtonsoft.Json;
using PDFEditorApp.Dialogs.MultiplePlans;
using PDFEditorApp.Dialogs.MultiplePlans.Plans;
using PDFEditorApp.GoPremium;
using PDFEditorApp.ViewModels;
using PDFEditorApp.WindowsStore.GoPremium;
using WinbackState = MiraLor.Controls.Dialogs.WinBack.WinbackState;

namespace OfficeSuite.Tests.PDFEditor
{
    // Which win-back offer (its dialog and banderol) the editor offers a user, as PromoAvailability decides it from the
    // purchase and the editor's tag-manager configuration; the win-back display counters live in the settings.
    [Collection(nameof(ServiceLocator))]
    public class PromoAvailabilityTests : IDisposable
    {
        private class ApplicationSettingsRepository : SettingsRepository, IApplicationSettingsRepository, ISharedSettingsRepository
        {
            public ApplicationSettingsRepository(string fileName) : base(fileName, true, null) { }
        }

        // The remote configuration's values as the tag manager delivers them, and the data layer the editor writes.
        private sealed class Remote : ITagManagerProxy
        {
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
            public readonly Dictionary<string, string> DataLayer = new Dictionary<string, string>();
            public event EventHandler Changed { add { } remove { } }
            public void UpdateDataLayerVariable(string key, string value) => DataLayer[key] = value;
            public IEnumerable<KeyValuePair<string, string>> GetDataLayerVariables() => DataLayer;
            public bool TryGetString(string key, out string value) => Values.TryGetValue(key, out value);
            public bool TryGetBool(string key, out bool value) { value = false; return Values.TryGetValue(key, out var s) && bool.TryParse(s, out value); }
            public bool TryGetInt(string key, out int value) { value = 0; return Values.TryGetValue(key, out var s) && int.TryParse(s, out value); }
            public bool TryGetUInt(string key, out uint value) { value = 0; return Values.TryGetValue(key, out var s) && uint.TryParse(s, out value); }
            public bool TryGetVersion(string key, out Version value) { value = null; return Values.TryGetValue(key, out var s) && Version.TryParse(s, out value); }
        }

        // The program's dispatcher queues work for the window's message loop, which a test has not: queued work is
        // dropped, so that what a test made never acts on a later test's account service or settings.
        private sealed class LooplessDispatcher : global::QuareFen.Core.Contracts.Interfaces.IDispatcher
        {
            public void Invoke<T>(Action callback) => callback();
            public T InvokeFunc<T>(Func<T> callback) => callback();
            public System.Threading.Tasks.Task InvokeAsync(Action callback) => System.Threading.Tasks.Task.CompletedTask;
            public System.Threading.Tasks.Task InvokeAsync(Action callback, global::QuareFen.Core.Contracts.Interfaces.DispatcherPriority priority) => InvokeAsync(callback);
            public System.Threading.Tasks.Task<T> InvokeFuncAsync<T>(Func<T> callback) => System.Threading.Tasks.Task.FromResult(callback());
            public bool CheckAccess() => true;
            public void VerifyAccess() { }
        }

        // A desktop install (Mono has no package identity to ask the system for).
        static PromoAvailabilityTests() => DeploymentTypeDetector.RegisterDetectAction(() => DeploymentType.Desktop);

        private readonly string file = Path.Combine(Path.GetTempPath(), "officesuite-promo-" + Guid.NewGuid().ToString("N") + ".db");
        private readonly ApplicationSettingsRepository repository;

        public PromoAvailabilityTests()
        {
            repository = new ApplicationSettingsRepository(file);
            var container = new UnityContainer();
            container.RegisterInstance<IApplicationSettingsRepository>(repository);
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocator(container));
        }

        public void Dispose()
        {
            repository.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            File.Delete(file);
        }

        private static ApplicationMode FreeAfter(double daysAgo, bool wasInTrial = false, int accounts = 1)
        {
            ApplicationMode mode = ApplicationModeTests.Mode();
            long expired = (long)(DateTime.UtcNow.AddDays(-daysAgo) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            mode.UpdateBrivoViaPurchase(new PurchaseInfoModel
            {
                ExpiredSubscriptions = new[] { new ExpiredSubscription { ExpirationTime = expired, NumAccounts = accounts, WasInTrialPeriod = wasInTrial } },
            }, true, null);
            return mode;
        }

        private IPromoAvailability Offer(ApplicationMode mode, Remote remote)
        {
            var dispatcher = new LooplessDispatcher();
            var config = new PdfExtraTagManagerConfigProvider(() => remote, mode, dispatcher);
            return new PromoAvailability(config, mode, dispatcher, repository,
                new LongTermFreeUserPromoStateProvider(config, mode, new QuarefenRegistries()));
        }

        private static Remote WinBack(bool enabled)
        {
            var remote = new Remote();
            remote.Values["WinbackIsEnabled"] = enabled.ToString();
            return remote;
        }

        [Fact]
        public void A_free_user_whose_personal_plan_expired_is_offered_the_win_back_dialog_and_banderol_of_its_phase()
        {
            Remote remote = WinBack(true);
            IPromoAvailability recent = Offer(FreeAfter(2), remote);

            Assert.Equal(WinbackState.pastPhase1, recent.WinbackState);
            Assert.True(recent.WinBackDialogAvailable);
            Assert.True(recent.WinBackBanderolAvailable);
            Assert.Equal("pastPhase1", remote.DataLayer["winbackState"]);
            Assert.Equal("free", remote.DataLayer["appMode"]);

            // Past the free-trial threshold (15 days when the configuration gives none).
            Assert.Equal(WinbackState.pastFreeTrial, Offer(FreeAfter(20), WinBack(true)).WinbackState);
        }

        [Fact]
        public void No_win_back_after_a_trial_or_a_team_plan_or_when_the_configuration_switches_it_off()
        {
            foreach (IPromoAvailability none in new[]
                     {
                         Offer(FreeAfter(2, wasInTrial: true), WinBack(true)),
                         Offer(FreeAfter(2, accounts: 5), WinBack(true)),
                         Offer(FreeAfter(2), WinBack(false)),
                     })
            {
                Assert.Equal(WinbackState.noPromo, none.WinbackState);
                Assert.False(none.WinBackDialogAvailable);
                Assert.False(none.WinBackBanderolAvailable);
            }
        }

        [Fact]
        public void The_products_without_trial_are_the_configurations_list_or_the_built_in_ones()
        {
            var remote = new Remote();
            var config = new PdfExtraTagManagerConfigProvider(() => remote, ApplicationModeTests.Mode(), new LooplessDispatcher());

            Assert.Equal(2, new List<string>(config.GetInAppsWithDisabledTrial()).Count);
            Assert.Contains("com.quarefen.pdfextra.windows.personal-noconvert.49.99.14trial.yearly", config.GetInAppsWithDisabledTrial());

            remote.Values["inAppsWithDisabledTrial"] = "a||b";
            Assert.Equal(new[] { "a", "b" }, config.GetInAppsWithDisabledTrial());
        }

        // On a desktop install the card-less trial comes with the trial's configuration; the OCR packs are read one a
        // slot, and a slot that does not read keeps the built-in (unsold) packs.
        [Fact]
        public void The_card_less_trial_and_the_OCR_packs_are_the_configurations_or_the_built_in_ones()
        {
            var remote = new Remote();
            var config = new PdfExtraTagManagerConfigProvider(() => remote, ApplicationModeTests.Mode(), new LooplessDispatcher());
            var builtInPacks = OfficeSuite.TagManager.TorlatixConsumables.TorlatixConsumablesConfiguration.DefaultPdfExtra;
            Assert.False(config.GetTrialWithoutCardConfiguration().IsTrialWithoutCardEnabled);
            Assert.Same(builtInPacks, config.TorlatixConsumablesConfiguration);

            remote.Values["trialIsEnabled_TrueOrFalse"] = "true";
            remote.Values["trialStartFirstDisplay_MinutesAfterStartUp"] = "0";
            remote.Values["trialWithoutCardIsEnabled_TrueOrFalse"] = "true";
            remote.Values["trialWithoutCardInApp"] = "com.example.trial-no-card";
            remote.Values["torlatixConsumablesIsEnabled_TrueOrFalse"] = "true";
            remote.Values["torlatixConsumablesMaxInApps"] = "2";
            remote.Values["torlatixConsumablesInApp0"] = "com.example.pages-100";
            remote.Values["torlatixConsumablesInApp1"] = "com.example.pages-500|isSelected=true|isHighlighted=TRUE";

            Assert.True(config.GetTrialWithoutCardConfiguration().IsTrialWithoutCardEnabled);
            Assert.Equal("com.example.trial-no-card", config.GetTrialWithoutCardConfiguration().TrialWithoutCardInApp);
            var packs = config.TorlatixConsumablesConfiguration;
            Assert.True(packs.IsEnabled);
            Assert.Equal(new[] { "com.example.pages-100", "com.example.pages-500" }, System.Linq.Enumerable.Select(packs.Consumables, pack => pack.InApp));
            Assert.Equal(new[] { false, true }, System.Linq.Enumerable.Select(packs.Consumables, pack => pack.IsSelected && pack.IsHighlighted));

            remote.Values["torlatixConsumablesMaxInApps"] = "3";
            Assert.Same(builtInPacks, config.TorlatixConsumablesConfiguration);
        }
    
        // The store's answer: a trial for the products it names.
        private sealed class StoreTrials : ITrialAvailability
        {
            private readonly Dictionary<string, bool> trials = new Dictionary<string, bool>();
            public StoreTrials(params string[] inApps) { foreach (string inApp in inApps) trials[inApp] = true; }
            public event EventHandler TrialAvailabilityChanged { add { } remove { } }
            public bool IsInitialized => true;
            public bool IsTrialAvailable => trials.Count > 0;
            public IReadOnlyDictionary<string, bool> TrialAvailabilities => trials;
            public bool CanStartTrial(string inApp) => trials.ContainsKey(inApp);
            public IEnumerable<string> GetInAppsWithAvailableTrial() => trials.Keys;
            public System.Threading.Tasks.Task Init() => System.Threading.Tasks.Task.CompletedTask;
            public System.Threading.Tasks.Task Refresh() => System.Threading.Tasks.Task.CompletedTask;
        }

        // The paywall's steps move on through the wizard that hosts them (a WPF dialog).
        private sealed class Wizard : MiraLor.Controls.Dialogs.IStepTransition
        {
            public readonly List<string> Steps = new List<string>();
            public void GoToState(string stepId, MiraLor.Controls.Dialogs.DialogStepTransitions.ITransitionArguments transitionArguments = null) => Steps.Add(stepId);
            public void Finish() => Steps.Add("finished");
            public void Finish(global::QuareFen.Framework.Wpf.DialogService.IDialogResult dialogResult) => Finish();
            public void SetResult(global::QuareFen.Framework.Wpf.DialogService.IDialogResult dialogResult) { }
        }

        // The plans dialog as the editor's dialog service fills it: the pricing service's plans for the configured
        // products, and the plans table, its first step, as the paywall's view model makes it.
        [Fact]
        public void A_free_users_paywall_offers_a_trial_only_where_the_store_allows_and_premium_leads_on_to_the_multi_year_plans()
        {
            var remote = new Remote();
            var config = new PdfExtraTagManagerConfigProvider(() => remote, ApplicationModeTests.Mode(), new LooplessDispatcher());
            IDictionary<string, string> inApps = new WpfPdfExtraInAppsProvider(config).GetInApps();
            var prices = new PlansInfo { Plans = new Dictionary<string, Plan>(), Currency = new Currency { Code = "EUR" } };
            foreach (string inApp in inApps.Values)
                prices.Plans[inApp] = JsonConvert.DeserializeObject<Plan>(
                    "{\"billingPeriod\":\"yearly\",\"trialPeriod\":7,\"price\":{\"fullFormatted\":\"EUR 40.00\",\"sellFormatted\":\"EUR 40.00\",\"monthlyFormatted\":null,\"monthlyFullFormatted\":null,\"monthlyFull\":null,\"discountValue\":null,\"discountType\":null}}");
            var store = new StoreTrials(inApps["yearly"]);
            PdfExtraMultiplePlansDialogParameters Opened() => new PdfExtraMultiplePlansDialogParameters(
                prices.ToPdfExtraMultiplePlans(inApps), inApps, store, "GoPremium",
                new GA4UserFlowData("Comparison table", TriggeredBySource.MenuButton), MultiplePlansSteps.Features, null);
            var plans = Opened();
            var wizard = new Wizard();
            var table = new WpfFeaturesViewModel(wizard, new PdfEditorGeneralPremiumFeatures(), plans.UltimatePersonal, plans.Yearly,
                plans.OneOff, null, store, new MSGA4AnalyticsImpl(null, null, false), new OfficeSuite.Tests.QuareFen.RecordingLogger(), plans.ClickedBy,
                plans.UserFlowData, plans.DiscountCode, config, config);

            Assert.Same(table.Ultimate, table.SelectedPlan);
            Assert.Equal(inApps["ultimatePersonal"], table.Ultimate.InApp);
            Assert.True(table.Premium.IsTrialAvailable);
            Assert.False(table.Ultimate.IsTrialAvailable);
            Assert.False(table.OneOff.IsTrialAvailable);
            Assert.False(plans.PremiumThreeYears.IsTrialAvailable);
            Assert.Equal(inApps["premiumTwoYears"], plans.PremiumTwoYears.InApp);

            remote.Values["showPremiumMultiYearPlans2"] = "true";
            table.ContinueToPremiumCommand.Execute(null);
            Assert.Equal(new[] { MultiplePlansSteps.PremiumMultiYearPlans }, wizard.Steps);

            prices.Plans.Remove(inApps["premiumThreeYears"]);
            Assert.Throws<KeyNotFoundException>(() => Opened());
        }

        // The dialogs that a view model asks the dialog service for, in order (the service shows WPF windows).
        private sealed class DialogsRecorder : System.Runtime.Remoting.Proxies.RealProxy
        {
            public readonly List<System.Runtime.Remoting.Messaging.IMethodCallMessage> Calls = new List<System.Runtime.Remoting.Messaging.IMethodCallMessage>();
            public DialogsRecorder() : base(typeof(MiraLor.DialogServices.IDialogsService)) { }
            public MiraLor.DialogServices.IDialogsService Service => (MiraLor.DialogServices.IDialogsService)GetTransparentProxy();
            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage message)
            {
                var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)message;
                Calls.Add(call);
                return new System.Runtime.Remoting.Messaging.ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }

        private sealed class Install : IDeploymentContext
        {
            public DeploymentType DeploymentType { get; set; }
        }

        [Fact]
        public void The_welcome_dialog_offers_a_store_user_the_stores_purchase_dialog_and_others_the_plans_dialog_or_the_sign_in()
        {
            var remote = new Remote();
            var config = new PdfExtraTagManagerConfigProvider(() => remote, ApplicationModeTests.Mode(), new LooplessDispatcher());
            var dialogs = new DialogsRecorder();
            var install = new Install { DeploymentType = DeploymentType.MicrosoftStore };
            WelcomeDialogViewModel Welcome() => new WelcomeDialogViewModel(dialogs.Service, new MSGA4AnalyticsImpl(null, null, false), new StoreTrials("yearly"), install, config);

            Welcome().StartTrialCommand.Execute(null);
            install.DeploymentType = DeploymentType.Desktop;
            Welcome().StartTrialCommand.Execute(null);
            Welcome().SignInCommand.Execute(null);

            Assert.Equal(new[] { "ShowUwpGoPremiumDialog", "ShowWpfMultiplePlansDialog", "ShowUpdatedLoginDialog" }, dialogs.Calls.ConvertAll(c => c.MethodName));
            var storeOffer = Assert.IsType<UwpPdfExtraGoPremiumParameters>(dialogs.Calls[0].Args[0]);
            Assert.Equal("Features", storeOffer.FirstStep);
            Assert.Equal("WelcomeDialog", dialogs.Calls[1].Args[0]);
            var login = Assert.IsType<MiraLor.DialogServices.Parameters.LoginDialogParameters>(dialogs.Calls[2].Args[0]);
            Assert.Equal("Welcome screen 2023", login.ClickedBy);
            Assert.Equal("CreateAccount", login.FirstStep);

            Assert.True(Welcome().CanClose);
            remote.Values["disableWelcomeDialogClose"] = "true";
            Assert.False(Welcome().CanClose);
        }
    }
}
