using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor.Commands;
using MiraLor.SignInToEdit;
using Prism.Commands;
using MiraLor.AppMode;
using MiraLor.AppMode.Purchases;
using MiraLor.AppMode.ViewModeConfigProvider;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Utils.Analytics;
using MiraLor.ViewModels;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.Save;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.WindowsStore.AppMode;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.ViewMode;
using QuareFen.BrivoVia.Data;
using QuareFen.Core.Contracts.Interfaces;
using Synchronizer.Apps.Common;
using Xunit;

namespace OfficeSuite.Tests.AppMode
{
    public class ApplicationModeTests
    {
        internal static ApplicationMode Mode(IViewModeConfigurationProvider viewMode = null) =>
            new ApplicationMode(new Settings(), viewMode ?? new DisabledViewModeConfigProvider(), new TagManager(),
                new SynchronizerPurchaseVerifier(), new InlineDispatcher(), new Clock(), new DefaultSaveConfigurationProvider());

        internal static UwpApplicationMode StoreMode() =>
            new UwpApplicationMode(new Settings(), new DisabledViewModeConfigProvider(), new TagManager(),
                new SynchronizerPurchaseVerifier(), new InlineDispatcher());

        private static PurchaseInfoModel Purchase(PurchaseInfoStatus status, params string[] features)
        {
            var granted = new Dictionary<string, string>();
            foreach (string feature in features)
                granted[feature] = "yes";
            return new PurchaseInfoModel(status, "plan", DateTime.UtcNow.AddDays(30), granted);
        }

        [Fact]
        public void ASignedOutUserWithoutAPurchaseIsFreeAndOfferedTheUpgrade()
        {
            ApplicationMode mode = Mode();

            mode.UpdateBrivoViaPurchase(new PurchaseInfoModel(), false, null);

            Assert.True(mode.IsFree);
            Assert.False(mode.IsPremium);
            Assert.True(mode.CanUpgrade);
            Assert.False(mode.IsPdfConvertSupported);
            Assert.Empty(mode.OwnedAddOns);
            var support = new FunctionalitySupport(mode);
            Assert.True(support.SupportsConvert);
            Assert.True(support.IsMonetizationEnabled);
        }

        [Fact]
        public void EditingIsRefusedToAFreeUserInViewModeAndAllowedOnceThePurchaseIsPremium()
        {
            ApplicationMode mode = Mode(new ViewModeOn());
            var signIn = new SignInToEdit();
            var edited = new List<object>();
            ICommand edit = new EditCommandFactory(mode, signIn).Create(new DelegateCommand<object>(edited.Add));

            mode.UpdateBrivoViaPurchase(new PurchaseInfoModel(), false, null);
            Assert.True(mode.ViewMode.IsViewMode);
            Assert.False(edit.CanExecute("cell"));
            Assert.False(BeginEditGate.IsEditingEnabled);

            mode.UpdateBrivoViaPurchase(Purchase(PurchaseInfoStatus.Ok, "MDP-W"), true, null);
            Assert.True(mode.IsPremium);
            Assert.False(mode.ViewMode.IsViewMode);
            Assert.True(edit.CanExecute("cell"));
            edit.Execute("cell");
            Assert.Empty(edited);
            signIn.SignedIn = true;
            edit.Execute("cell");
            Assert.Equal(new object[] { "cell" }, edited);
        }

        [Theory]
        [InlineData(PurchaseInfoStatus.Expired, "MDP-W")]
        [InlineData(PurchaseInfoStatus.DeviceLimit, "MDP-W")]
        [InlineData(PurchaseInfoStatus.Ok, "OSP-W")]
        public void AnExpiredOrDeviceLimitedPurchaseOrOneWithoutTheProductsFeatureIsNotPremium(PurchaseInfoStatus status, string feature)
        {
            ApplicationMode mode = Mode();

            mode.UpdateBrivoViaPurchase(Purchase(status, feature), true, null);

            Assert.False(mode.IsPremium);
            Assert.Equal(status == PurchaseInfoStatus.Expired, mode.IsPremiumExpired);
            Assert.Equal(status == PurchaseInfoStatus.DeviceLimit, mode.IsRestrictedByDeviceLimit);
        }

        [Fact]
        public void OnlyAnExpiringSubscriptionOfTheRegistrationTrialIsATrialStartedWithoutACard()
        {
            ApplicationMode mode = Mode();
            PurchaseInfoModel purchase = Purchase(PurchaseInfoStatus.Ok, "MDP-W");
            purchase.ExpiringSubscriptions = new[] { new global::OfficeSuite.BrivoVia.Data.ExpiringSubscription { Origin = "GOOGLE_PLAY" } };

            mode.UpdateBrivoViaPurchase(purchase, true, null);
            Assert.True(mode.HasExpiringSubscriptions);
            Assert.False(mode.HasTrialWithoutCardExpiringSubscription);

            purchase = Purchase(PurchaseInfoStatus.Ok, "MDP-W");
            purchase.ExpiringSubscriptions = new[] { new global::OfficeSuite.BrivoVia.Data.ExpiringSubscription { Origin = "TRIAL_WITH_REGISTRATION" } };
            mode.UpdateBrivoViaPurchase(purchase, true, null);
            Assert.True(mode.HasTrialWithoutCardExpiringSubscription);
        }

        [Fact]
        public void TheSuitesStoreEditionsCountOnlyTheirOwnPurchasesAsPremium()
        {
            var subscriptionEdition = new UwpPurchaseVerifier();
            var oneOffEdition = new UwpOfficeSuiteOneOffPurchaseVerifier();
            PurchaseInfoModel plan = Purchase(PurchaseInfoStatus.Ok, "OSP-W");
            PurchaseInfoModel lifetime = Purchase(PurchaseInfoStatus.Ok, OneOffPremiumFeatures.CurrentOneOffFeature);

            Assert.True(subscriptionEdition.IsPremium(plan));
            Assert.True(subscriptionEdition.IsPremium(lifetime));
            Assert.False(oneOffEdition.IsPremium(plan));
            Assert.False(oneOffEdition.HasAnyProductPremiumFeature(plan));
            Assert.True(oneOffEdition.IsPremium(lifetime));
            Assert.True(oneOffEdition.HasAnyProductPremiumFeature(lifetime));
            Assert.False(subscriptionEdition.IsPdfConvertSupported(plan));
            Assert.True(subscriptionEdition.IsPdfConvertSupported(Purchase(PurchaseInfoStatus.Ok, "OSP-W", "OSP-W-PDF-CONVERT")));
        }

        [Fact]
        public void AStorePurchaseJoinedWithAFreeAccountPurchaseIsPremiumAndTheFlipIsStored()
        {
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-appmode-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string file = Path.Combine(folder, "shared.db");
                using (var repository = new SharedSettingsRepository(file, null))
                {
                    var mode = new ApplicationMode(new ApplicationModeSettings(repository), new DisabledViewModeConfigProvider(), new TagManager(),
                        new SynchronizerPurchaseVerifier(), new InlineDispatcher(), new Clock(), new DefaultSaveConfigurationProvider());
                    var changes = new List<ApplicationModeChangedEventArgs>();
                    mode.ModeChanged += (_, e) => changes.Add(e);

                    mode.Update(new PurchaseInfoModel(), Purchase(PurchaseInfoStatus.Ok, "MDP-W"), true, null, true);
                    Assert.True(mode.IsPremium);
                    Assert.True(changes[0].NewMode.IsPremium);

                    mode.Update(new PurchaseInfoModel(), null, true, null, true);
                    Assert.True(mode.IsFree);
                }

                using (var reopened = new SharedSettingsRepository(file, null))
                {
                    Assert.True(new ApplicationModeSettings(reopened).IsPremiumExpired);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheStoreEditionKeepsAStorePurchaseWhenTheAccountAnswersFreeLater()
        {
            UwpApplicationMode mode = StoreMode();

            mode.UpdateBrivoViaPurchase(new PurchaseInfoModel(), false, null);
            Assert.False(mode.IsPremium);

            mode.UpdateStorePurchase(Purchase(PurchaseInfoStatus.Ok, "MDP-W"), false);
            Assert.True(mode.IsPremium);

            mode.UpdateBrivoViaPurchase(new PurchaseInfoModel(), false, null);
            Assert.True(mode.IsPremium);
        }

        [Fact]
        public void TheUpgradeButtonIsOfferedToAFreeUserWithoutATrialAndWithdrawnOnceThePurchaseIsPremium()
        {
            ApplicationMode mode = Mode();
            mode.UpdateBrivoViaPurchase(new PurchaseInfoModel(), false, null);
            var upgrader = new Upgrader();
            var button = new UpgradeButtonViewModel(new NoTrial(), upgrader, mode);
            var changed = new List<string>();
            button.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

            Assert.True(button.IsUpgradeAllowed);
            Assert.False(button.IsTrialAvailable);
            Assert.Same(upgrader.GoPremiumCommand, button.GoPremiumCommand);

            mode.UpdateBrivoViaPurchase(Purchase(PurchaseInfoStatus.Ok, "MDP-W"), true, null);

            Assert.False(button.IsUpgradeAllowed);
            Assert.Contains(nameof(UpgradeButtonViewModel.IsUpgradeAllowed), changed);
        }

        private sealed class NoTrial : ITrialAvailability
        {
            public event EventHandler TrialAvailabilityChanged { add { } remove { } }
            public bool IsInitialized => true;
            public bool IsTrialAvailable => false;
            public IReadOnlyDictionary<string, bool> TrialAvailabilities { get; } = new Dictionary<string, bool>();
            public bool CanStartTrial(string inApp) => false;
            public IEnumerable<string> GetInAppsWithAvailableTrial() => new string[0];
            public Task Init() => Task.CompletedTask;
            public Task Refresh() => Task.CompletedTask;
        }

        private sealed class Upgrader : IUpgrader
        {
            public ICommand GoPremiumCommand { get; } = new DelegateCommand(() => { });
            public Task Upgrade(string clickedBy, string inApp, string discountCode, GA4UserFlowData userFlowData, CartRedirectParams cartRedirectParams) => Task.CompletedTask;
            public Task Extend(string clickedBy, GA4UserFlowData userFlowData) => Task.CompletedTask;
            public Task BuyAddOn(string clickedBy, string inApp, GA4UserFlowData userFlowData) => Task.CompletedTask;
            public Task ShowPremiumOffers(bool isAutoPrompted, string clickedBy, GA4UserFlowData userFlowData) => Task.CompletedTask;
        }

        private sealed class SignInToEdit : ISignInToEditInteractionService
        {
            public bool SignedIn { get; set; }
            public bool OnEditCommand() => SignedIn;
            public bool OnTextEditAttempt() => SignedIn;
        }

        private sealed class Settings : IApplicationModeSettings
        {
            public bool IsOneOff => false;
            public string OneOffEdition => string.Empty;
            public bool IsPremiumExpired { get; set; }
            public void UpdateOneOffSettings(bool isOneOff, string oneOffEdition) { }
        }

        private sealed class ViewModeOn : IViewModeConfigurationProvider
        {
            public event EventHandler Changed { add { } remove { } }
            public IViewModeConfiguration GetViewModeConfig() => new ViewModeConfiguration(true, false, false);
        }

        private sealed class TagManager : ITagManagerSetup
        {
            public void UpdateReferrer(string referrer) { }
            public void UpdateCountryCode(string countryCode) { }
            public void UpdateAppMode(bool isPremiumUser) { }
            public void UpdateIsBetaUser(bool isBetaUser) { }
            public void UpdateLanguage(string language) { }
        }

        private sealed class Clock : IDateTimeProvider
        {
            public DateTime UtcNow => DateTime.UtcNow;
            public DateTime Now => DateTime.Now;
            public DateTime Today => DateTime.Today;
        }

        internal sealed class InlineDispatcher : IDispatcher
        {
            public void Invoke<T>(Action callback) => callback();
            public T InvokeFunc<T>(Func<T> callback) => callback();
            public Task InvokeAsync(Action callback) { callback(); return Task.CompletedTask; }
            public Task InvokeAsync(Action callback, DispatcherPriority priority) => InvokeAsync(callback);
            public Task<T> InvokeFuncAsync<T>(Func<T> callback) => Task.FromResult(callback());
            public bool CheckAccess() => true;
            public void VerifyAccess() { }
        }
    }
}
