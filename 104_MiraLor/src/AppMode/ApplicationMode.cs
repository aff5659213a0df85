/*
 * Tracks the user's licence state and derived feature flags and tells the rest of the app when
 * they change. A purchase update (Update, UpdateBrivoViaPurchase or UpdatePurchaseCore) asks the
 * IPurchaseVerifier for every flag and raises a PropertyChanged for each flag that changes. Each
 * state-changing method takes a snapshot before and after its change and compares the two.
 * ModeChanged is raised only when they differ, and it is queued on the UI dispatcher. The
 * view-mode and save configurations come from providers whose Changed events refresh them.
 * View-mode state is recomputed from those configurations, the free/premium state, the login state
 * and the current document's flags.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia.Data;
using QuareFen.BrivoVia.Services;
using MiraLor.AppMode.Purchases;
using MiraLor.BrivoVia;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.Save;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Conversions;
using OfficeSuite.TagManager.Save;
using OfficeSuite.TagManager.ViewMode;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace MiraLor.AppMode
{
    /// <summary>
    /// Implements several interfaces over one shared state. Most flag setters are private, so
    /// consumers can only change the state through the Update… methods and the two document-flag
    /// methods.
    /// </summary>
    public class ApplicationMode : BindableBase, IApplicationModeViewModel, IApplicationMode, IPremiumService, IWinbackStatus, INotifyPropertyChanged
    {
        protected readonly IPurchaseVerifier purchaseVerifier;
        protected readonly PurchaseConsolidator purchaseConsolidator;
        private readonly IApplicationModeSettings appModeSettings;
        private readonly IDispatcher uiDispatcher;
        private readonly IDateTimeProvider dateTimeProvider;
        /// <summary>
        /// Built once and cleared and refilled in place on each purchase update.
        /// SubscriptionsWithFullSlots hands out this same list, so holders see the new contents.
        /// </summary>
        private readonly List<string> subscriptionsWithFullSlots;
        private readonly IViewModeConfigurationProvider viewModeProvider;
        private readonly ISaveConfigurationProvider saveProvider;
        private readonly ITagManagerSetup tagManagerSetup;
        private bool isPremium;
        private bool isUltimate;
        private bool isRestrictedByDeviceLimit;
        private bool isDocumentReadOnly;
        private bool isDocumentCreatedInThisSession;
        private bool isOneOff;
        private bool isPdfConvertSupported;
        private bool isConvertDocumentsToPdfSupported;
        private bool isPaidEnginesPdfConvertSupported;
        private bool isOfficeSuitePdfSupported;
        private bool isPdfEditingSupported;
        private bool isEditFormsPdfSupported;
        private bool isAppleiWorkFileConvertSupported;
        private bool isPreviousOneOff;
        private long storageSize;
        private bool isAndroidSupported;
        private bool isIOSSupported;
        private bool isTranslationSupported;
        /// <summary>
        /// Cached provider configurations, read in the constructor and replaced only when the
        /// matching provider raises Changed.
        /// </summary>
        private IViewModeConfiguration viewModeConfig;
        private ISaveConfiguration saveConfig;
        private IPurchaseInfo purchase;
        private bool isUserLogged;
        private bool isAIAssistantSupported;
        private bool hasAnyProductPremiumFeature;
        private bool inTrial;
        private bool isStandaloneTrial;
        private bool isOCRSupported;
        private bool isRedactSupported;
        private bool isEvrotrustSupported;
        private bool isExportToPdfSupported;

        /// <summary>
        /// Created once for the object's lifetime. IsViewMode and IsUserViewMode read through to
        /// it, and UpdateViewMode pushes new inputs into it.
        /// </summary>
        public ViewModeViewModel ViewMode { get; } = new ViewModeViewModel();

        public bool IsViewMode => ViewMode.IsViewMode;

        public bool IsUserViewMode => ViewMode.IsUserViewMode;

        /// <summary>
        /// Before the first purchase update, Purchase is null and Subscriptions and
        /// UpgradableSubscriptionIds are unset. IsPremium is false, so the object starts in free
        /// mode and UpdateViewMode is computed with IsFree true.
        /// </summary>
        public ApplicationMode(IApplicationModeSettings appModeSettings, IViewModeConfigurationProvider viewModeProvider, ITagManagerSetup tagManagerSetup, IPurchaseVerifier purchaseVerifier, IDispatcher uiDispatcher, IDateTimeProvider dateTimeProvider, ISaveConfigurationProvider saveProvider)
        {
            this.appModeSettings = appModeSettings;
            this.viewModeProvider = viewModeProvider;
            this.saveProvider = saveProvider;
            this.tagManagerSetup = tagManagerSetup;
            this.uiDispatcher = uiDispatcher;
            this.dateTimeProvider = dateTimeProvider;

            subscriptionsWithFullSlots = new List<string>();

            // The handlers are attached before the initial configs are read, so a change raised
            // during construction still refreshes the cache.
            this.viewModeProvider.Changed += ViewModeProviderConfigChanged;
            this.saveProvider.Changed += SaveProviderConfigChanged;
            this.purchaseVerifier = purchaseVerifier;

            // The one-off state starts from persisted settings and is replaced by the verifier's
            // answer on the first purchase update.
            IsOneOff = appModeSettings.IsOneOff;
            OneOffEdition = appModeSettings.OneOffEdition;

            OwnedAddOns = new HashSet<string>();
            viewModeConfig = this.viewModeProvider.GetViewModeConfig();
            saveConfig = this.saveProvider.GetSaveConfig();

            // The consolidator shares the verifier and is used by Update to merge its two purchase
            // sources into one.
            purchaseConsolidator = new PurchaseConsolidator(purchaseVerifier);

            UpdateViewMode();
        }

        /// <summary>
        /// Raised on the UI dispatcher, after the state change that caused it has finished.
        /// Receivers get both the old and the new snapshot.
        /// </summary>
        public event EventHandler<ApplicationModeChangedEventArgs> ModeChanged;

        /// <summary>
        /// Changing this flag also changes IsFree and CanUpgrade and may switch view mode, so the
        /// setter cascades those updates.
        /// </summary>
        public bool IsPremium
        {
            get
            {
                return isPremium;
            }
            private set
            {
                // SetProperty returns true only when the value actually changes, so repeating the
                // same value raises nothing and does not recompute view mode.
                if (SetProperty(ref isPremium, value))
                {
                    RaisePropertyChanged(nameof(IsFree));
                    // View mode depends on IsFree, so it must be recomputed as soon as the premium
                    // state flips.
                    UpdateViewMode();
                    RaisePropertyChanged(nameof(CanUpgrade));
                }
            }
        }

        public bool HasAnyProductPremiumFeature
        {
            get
            {
                return hasAnyProductPremiumFeature;
            }
            private set
            {
                SetProperty(ref hasAnyProductPremiumFeature, value);
            }
        }

        public bool IsUltimate
        {
            get
            {
                return isUltimate;
            }
            private set
            {
                SetProperty(ref isUltimate, value);
            }
        }

        public bool IsOneOff
        {
            get
            {
                return isOneOff;
            }
            private set
            {
                SetProperty(ref isOneOff, value);
            }
        }

        public bool IsPreviousOneOff
        {
            get
            {
                return isPreviousOneOff;
            }
            private set
            {
                SetProperty(ref isPreviousOneOff, value);
            }
        }

        public string PreviousOneOffEdition { get; private set; }

        public string OneOffEdition { get; private set; }

        /// <summary>
        /// Always the inverse of IsPremium; it has no field of its own and is announced by the
        /// IsPremium setter.
        /// </summary>
        public bool IsFree => !IsPremium;

        /// <summary>
        /// A plain auto-property with no PropertyChanged notification. Its changes reach listeners
        /// only through the snapshot carried by ModeChanged.
        /// </summary>
        public bool IsPremiumExpired { get; private set; }

        public bool IsRestrictedByDeviceLimit
        {
            get
            {
                return isRestrictedByDeviceLimit;
            }
            private set
            {
                SetProperty(ref isRestrictedByDeviceLimit, value);
            }
        }

        /// <summary>
        /// Read live from the cached save config. It is not part of the snapshot, so a change to it
        /// never raises ModeChanged.
        /// </summary>
        public bool SaveWithWatermark => saveConfig.SaveWithWatermark;

        /// <summary>
        /// Hands every view-mode input to ViewMode in one call. Callers must assign any changed
        /// field first, or the old value is used.
        /// </summary>
        private void UpdateViewMode()
        {
            ViewMode.Update(viewModeConfig.IsViewModeEnabled, viewModeConfig.SignInToEdit, viewModeConfig.IsSignInToEditImprovementsEnabled, IsFree, isUserLogged, isDocumentCreatedInThisSession, isDocumentReadOnly);
        }

        public bool IsPdfConvertSupported
        {
            get
            {
                return isPdfConvertSupported;
            }
            private set
            {
                SetProperty(ref isPdfConvertSupported, value);
            }
        }

        public bool IsConvertDocumentsToPdfSupported
        {
            get
            {
                return isConvertDocumentsToPdfSupported;
            }
            private set
            {
                SetProperty(ref isConvertDocumentsToPdfSupported, value);
            }
        }

        public bool IsPaidEnginesPdfConvertSupported
        {
            get
            {
                return isPaidEnginesPdfConvertSupported;
            }
            private set
            {
                SetProperty(ref isPaidEnginesPdfConvertSupported, value);
            }
        }

        public bool IsOfficeSuitePdfSupported
        {
            get
            {
                return isOfficeSuitePdfSupported;
            }
            private set
            {
                SetProperty(ref isOfficeSuitePdfSupported, value);
            }
        }

        public bool IsPdfEditingSupported
        {
            get
            {
                return isPdfEditingSupported;
            }
            private set
            {
                SetProperty(ref isPdfEditingSupported, value);
            }
        }

        public bool IsEditFormsPdfSupported
        {
            get
            {
                return isEditFormsPdfSupported;
            }
            private set
            {
                SetProperty(ref isEditFormsPdfSupported, value);
            }
        }

        public bool IsAppleiWorkFileConvertSupported
        {
            get
            {
                return isAppleiWorkFileConvertSupported;
            }
            private set
            {
                SetProperty(ref isAppleiWorkFileConvertSupported, value);
            }
        }

        public bool IsIOSSupported
        {
            get
            {
                return isIOSSupported;
            }
            private set
            {
                SetProperty(ref isIOSSupported, value);
            }
        }

        public bool IsTranslationSupported
        {
            get
            {
                return isTranslationSupported;
            }
            private set
            {
                SetProperty(ref isTranslationSupported, value);
            }
        }

        public bool IsAIAssistantSupported
        {
            get
            {
                return isAIAssistantSupported;
            }
            private set
            {
                SetProperty(ref isAIAssistantSupported, value);
            }
        }

        public bool IsAndroidSupported
        {
            get
            {
                return isAndroidSupported;
            }
            private set
            {
                SetProperty(ref isAndroidSupported, value);
            }
        }

        public long StorageSize
        {
            get
            {
                return storageSize;
            }
            private set
            {
                SetProperty(ref storageSize, value);
            }
        }

        public bool InTrial
        {
            get
            {
                return inTrial;
            }
            private set
            {
                SetProperty(ref inTrial, value);
            }
        }

        public bool IsOCRSupported
        {
            get
            {
                return isOCRSupported;
            }
            private set
            {
                SetProperty(ref isOCRSupported, value);
            }
        }

        public bool IsRedactSupported
        {
            get
            {
                return isRedactSupported;
            }
            private set
            {
                SetProperty(ref isRedactSupported, value);
            }
        }

        public bool IsEvrotrustSupported
        {
            get
            {
                return isEvrotrustSupported;
            }
            private set
            {
                SetProperty(ref isEvrotrustSupported, value);
            }
        }

        public bool IsExportToPdfSupported
        {
            get
            {
                return isExportToPdfSupported;
            }
            private set
            {
                SetProperty(ref isExportToPdfSupported, value);
            }
        }

        /// <summary>
        /// Setting this directly only stores the value and notifies. It does not recompute any flag
        /// or raise ModeChanged; UpdatePurchaseCore does that.
        /// </summary>
        public virtual IPurchaseInfo Purchase
        {
            get
            {
                return purchase;
            }
            set
            {
                SetProperty(ref purchase, value);
            }
        }

        /// <summary>
        /// True only for a non-premium user whose most recently expiring expired subscription ended
        /// within the last 14 days.
        /// </summary>
        public bool IsInWinback
        {
            get
            {
                if (IsPremium)
                {
                    return false;
                }

                // Picks the expired subscription with the greatest ExpirationTime, so an older
                // expiry never decides the result.
                if (TryGetLastExpiredSubscription(out ExpiredSubscription subscription))
                {
                    // ExpirationTime is a Unix timestamp and is converted so it can be compared
                    // with the provider's UTC clock.
                    DateTime expirationDate = UnixTimeConverter.FromUnixTimestamp(subscription.ExpirationTime);
                    TimeSpan diff = dateTimeProvider.UtcNow - expirationDate;

                    // For example, an expiry 3 days ago gives diff = 3 days and true, and 15 days
                    // ago gives false. An expiry in the future gives a negative diff and false.
                    if (diff > TimeSpan.Zero && diff.TotalDays <= 14)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Holds a private copy made by UpdatePurchaseCore, or an empty sequence when no list was
        /// passed. It stays null until the first purchase update.
        /// </summary>
        public IEnumerable<SubscriptionResult> Subscriptions { get; private set; }

        public IEnumerable<string> SubscriptionsWithFullSlots => subscriptionsWithFullSlots;

        /// <summary>
        /// A null Purchase or a null list gives false through the null-conditional chain.
        /// </summary>
        public bool HasExpiringSubscriptions => Purchase?.ExpiringSubscriptions?.Any() ?? default;

        /// <summary>
        /// Matches the origin by exact, case-sensitive string comparison.
        /// </summary>
        public bool HasTrialWithoutCardExpiringSubscription =>
            Purchase?.ExpiringSubscriptions?.Any(subscription => subscription.Origin == "TRIAL_WITH_REGISTRATION") ?? default;

        /// <summary>
        /// True only while the verifier reports a trial and an expiring subscription has the
        /// registration-trial origin.
        /// </summary>
        public bool IsTrialWithoutCard => InTrial && HasTrialWithoutCardExpiringSubscription;

        /// <summary>
        /// Looks only at the newest expired subscription. An older registration trial does not
        /// count if a later subscription expired after it.
        /// </summary>
        public bool HasTrialWithoutCardExpiredSubscription =>
            TryGetLastExpiredSubscription(out ExpiredSubscription subscription) && subscription.Origin == "TRIAL_WITH_REGISTRATION";

        public bool HasExpiredSubscriptions => Purchase?.ExpiredSubscriptions?.Any() ?? default;

        public IEnumerable<string> OwnedAddOns { get; private set; }

        /// <summary>
        /// Offered to free users, to subscribers with any upgrade path and to standalone-trial
        /// users.
        /// </summary>
        public bool CanUpgrade => IsFree || CanUpgradeSubscription || IsStandaloneTrial;

        /// <summary>
        /// True when at least one subscription maps to a non-null, non-empty list. For example, {a:
        /// [], b: [x]} gives true, and a null dictionary or all-empty lists give false.
        /// </summary>
        public bool CanUpgradeSubscription => UpgradableSubscriptionIds?.Values.Any(x => x?.Any() ?? false) ?? false;

        /// <summary>
        /// The setter raises CanUpgrade even when the value is unchanged, because CanUpgrade
        /// depends on this flag.
        /// </summary>
        public bool IsStandaloneTrial
        {
            get { return isStandaloneTrial; }
            private set
            {
                SetProperty(ref isStandaloneTrial, value);
                RaisePropertyChanged(nameof(CanUpgrade));
            }
        }

        /// <summary>
        /// Set only through UpdateUpgradableSubscriptionIds. It stays null until then, which
        /// CanUpgradeSubscription treats as having no upgrades.
        /// </summary>
        public IReadOnlyDictionary<string, IEnumerable<string>> UpgradableSubscriptionIds { get; private set; }

        /// <summary>
        /// A premium user is never non-converting. A free user is non-converting unless some
        /// expired subscription was paid outside a trial and was personal.
        /// </summary>
        public bool IsNonConvertingUser()
        {
            if (IsFree)
            {
                // When Purchase or its expired list is null, no eligible subscription is found and
                // the method returns true for a free user.
                var eligibleSubscription = Purchase?.ExpiredSubscriptions?.FirstOrDefault(IsEligible);
                return eligibleSubscription == null;
            }

            return false;

            // "is not true" treats both false and an unknown (null) trial flag as a paid period.
            static bool IsEligible(ExpiredSubscription expiredSubscription)
            {
                return expiredSubscription.WasInTrialPeriod is not true &&
                       IsPersonalSubscription(expiredSubscription.NumAccounts, expiredSubscription.HasVariableAccounts);
            }

            // Personal means exactly one account with no variable seat count. For example, 1
            // account and fixed gives true, and 5 accounts or variable gives false.
            static bool IsPersonalSubscription(int numAccounts, bool hasVariableAccounts)
            {
                return numAccounts == 1 && !hasVariableAccounts;
            }
        }

        /// <summary>
        /// CanUpgrade is computed from the dictionary, so it is announced by hand. The snapshots
        /// let ModeChanged report the change too.
        /// </summary>
        public void UpdateUpgradableSubscriptionIds(IReadOnlyDictionary<string, IEnumerable<string>> upgradableSubscriptionIds)
        {
            ApplicationModeSnapshot oldMode = CreateModeSnapshot();

            UpgradableSubscriptionIds = upgradableSubscriptionIds;

            RaisePropertyChanged(nameof(CanUpgrade));

            ApplicationModeSnapshot newMode = CreateModeSnapshot();
            FireModeChangedIfNeeded(oldMode, newMode);
        }

        /// <summary>
        /// Merges the two purchase sources, applies the result and, when asked, writes the changed
        /// one-off and expiry state back to persistent settings.
        /// </summary>
        public void Update(IPurchaseInfo purchaseInfo1, IPurchaseInfo purchaseInfo2, bool isUserLogged, IEnumerable<SubscriptionResult> subscriptions, bool updateSettings)
        {
            // The old values must be captured before the update, because the update overwrites
            // these properties.
            bool isOneOff = IsOneOff;
            string oneOffEdition = OneOffEdition;
            bool isPremium = IsPremium;

            // The consolidator returns one purchase built from both inputs; only that merged
            // result is applied.
            IPurchaseInfo purchaseInfo = purchaseConsolidator.Consolidate(purchaseInfo1, purchaseInfo2);
            // Goes through the virtual hook, so a subclass override can change how the merged
            // purchase is applied.
            UpdateBrivoViaPurchase(purchaseInfo, isUserLogged, subscriptions);

            if (updateSettings)
            {
                // Settings are written only when the one-off flag or edition actually changed, so
                // repeated identical updates do not touch storage.
                if (isOneOff != IsOneOff || oneOffEdition != OneOffEdition)
                {
                    appModeSettings.UpdateOneOffSettings(IsOneOff, OneOffEdition);
                }

                if (isPremium != IsPremium)
                {
                    // The persisted flag becomes true only when the user just lost premium while
                    // logged in. Gaining premium, or a logged-out change, stores false.
                    appModeSettings.IsPremiumExpired = !IsPremium && isUserLogged;
                }
            }
        }

        /// <summary>
        /// Overridable entry point for applying an already merged purchase. By default it runs the
        /// full recomputation.
        /// </summary>
        public virtual void UpdateBrivoViaPurchase(IPurchaseInfo purchaseInfo, bool isUserLogged, IEnumerable<SubscriptionResult> subscriptions)
        {
            UpdatePurchaseCore(purchaseInfo, isUserLogged, subscriptions);
        }

        /// <summary>
        /// Read-only state is a view-mode input, so view mode is recomputed and the change may
        /// raise ModeChanged.
        /// </summary>
        public void UpdateDocumentIsReadOnly(bool readOnly)
        {
            ApplicationModeSnapshot oldMode = CreateModeSnapshot();

            isDocumentReadOnly = readOnly;
            UpdateViewMode();

            ApplicationModeSnapshot newMode = CreateModeSnapshot();
            FireModeChangedIfNeeded(oldMode, newMode);
        }

        /// <summary>
        /// Ordering by ExpirationTime descending makes the first element the subscription that runs
        /// longest. The method returns false when there is no purchase or no expiring subscription.
        /// </summary>
        public bool TryGetLatestExpiringSubscription(out ExpiringSubscription subscription)
        {
            subscription = Purchase?.ExpiringSubscriptions.OrderByDescending(expSub => expSub.ExpirationTime).FirstOrDefault();

            return subscription != null;
        }

        /// <summary>
        /// Same ordering as above applied to expired subscriptions, so it returns the one that
        /// ended most recently.
        /// </summary>
        public bool TryGetLastExpiredSubscription(out ExpiredSubscription subscription)
        {
            subscription = Purchase?.ExpiredSubscriptions.OrderByDescending(expSub => expSub.ExpirationTime).FirstOrDefault();

            return subscription != null;
        }

        /// <summary>
        /// Another view-mode input, handled with the same snapshot, recompute and compare sequence
        /// as the read-only flag.
        /// </summary>
        public void UpdateIsDocumentCreatedInThisSession(bool isCreatedInThisSession)
        {
            ApplicationModeSnapshot oldMode = CreateModeSnapshot();

            isDocumentCreatedInThisSession = isCreatedInThisSession;
            UpdateViewMode();

            ApplicationModeSnapshot newMode = CreateModeSnapshot();
            FireModeChangedIfNeeded(oldMode, newMode);
        }

        /// <summary>
        /// Returns the first subscription whose OriginId is the partner-trial value. It expects a
        /// purchase update to have run, since Subscriptions is unset before that.
        /// </summary>
        public bool TryGetStandaloneTrial(out SubscriptionResult standaloneTrial)
        {
            standaloneTrial = Subscriptions.FirstOrDefault(sub => sub.OriginId == "PARTNER_TRIAL");
            return standaloneTrial is not null;
        }

        /// <summary>
        /// purchaseInfo is dereferenced for StorageSize and SubscriptionsWithFullSlots, so it must
        /// not be null. Subscriptions may be null and then become empty.
        /// </summary>
        protected void UpdatePurchaseCore(IPurchaseInfo purchaseInfo, bool isUserLogged, IEnumerable<SubscriptionResult> subscriptions = null)
        {
            // The old snapshot is taken before anything is assigned, so the comparison covers
            // every flag this method changes.
            ApplicationModeSnapshot oldMode = CreateModeSnapshot();

            // Login state is stored before IsPremium, because the IsPremium setter recomputes view
            // mode and reads this field.
            this.isUserLogged = isUserLogged;
            Purchase = purchaseInfo;
            // Copying into a new list makes later reads independent of the caller's sequence and
            // avoids enumerating it again.
            Subscriptions = subscriptions != null ? new List<SubscriptionResult>(subscriptions) : Enumerable.Empty<SubscriptionResult>();

            // Each flag is assigned separately through its notifying setter, so listeners may see
            // several PropertyChanged calls in a row before the single ModeChanged.
            IsPremium = purchaseVerifier.IsPremium(purchaseInfo);
            HasAnyProductPremiumFeature = purchaseVerifier.HasAnyProductPremiumFeature(purchaseInfo);
            IsUltimate = purchaseVerifier.IsUltimate(purchaseInfo);
            IsPremiumExpired = purchaseVerifier.IsExpired(purchaseInfo);
            IsRestrictedByDeviceLimit = purchaseVerifier.IsRestrictedByDeviceLimit(purchaseInfo);
            IsPdfConvertSupported = purchaseVerifier.IsPdfConvertSupported(purchaseInfo);
            IsOfficeSuitePdfSupported = purchaseVerifier.IsOfficeSuitePdfSupported(purchaseInfo);
            IsConvertDocumentsToPdfSupported = purchaseVerifier.IsConvertDocumentsToPdfSupported(purchaseInfo);
            IsPaidEnginesPdfConvertSupported = purchaseVerifier.IsPaidEnginesPdfConvertSupported(purchaseInfo);
            IsAppleiWorkFileConvertSupported = purchaseVerifier.IsAppleiworkFileConvertSupported(purchaseInfo);
            IsEditFormsPdfSupported = purchaseVerifier.IsEditFormsPdfSupported(purchaseInfo);

            // The edition is kept only when the verifier confirms a previous one-off; otherwise it
            // becomes an empty string, not the verifier's out value.
            IsPreviousOneOff = purchaseVerifier.IsPreviousOneOff(purchaseInfo, out string previousOneOffEdition);
            if (IsPreviousOneOff)
            {
                PreviousOneOffEdition = previousOneOffEdition;
            }
            else
            {
                PreviousOneOffEdition = string.Empty;
            }

            IsPdfEditingSupported = purchaseVerifier.IsPdfEditingSupported(purchaseInfo);
            IsAndroidSupported = purchaseVerifier.IsAndroidSupported(purchaseInfo);
            IsIOSSupported = purchaseVerifier.IsIOSSupported(purchaseInfo);
            IsTranslationSupported = purchaseVerifier.IsTranslationSupported(purchaseInfo);
            // Copied straight from the purchase rather than asked of the verifier.
            StorageSize = purchaseInfo.StorageSize;
            InTrial = purchaseVerifier.IsInTrial(subscriptions);
            IsStandaloneTrial = purchaseVerifier.IsStandaloneTrial(purchaseInfo, subscriptions);
            // Turned into a set, so a duplicate add-on ID from the verifier appears once.
            OwnedAddOns = purchaseVerifier.GetOwnedAddOns(purchaseInfo).ToHashSet();
            IsAIAssistantSupported = purchaseVerifier.IsAIAssistantSupported(purchaseInfo);
            IsOCRSupported = purchaseVerifier.IsOCRSupported(purchaseInfo);
            IsRedactSupported = purchaseVerifier.IsRedactSupported(purchaseInfo);
            IsEvrotrustSupported = purchaseVerifier.IsEvrotrustSupported(purchaseInfo);
            IsExportToPdfSupported = purchaseVerifier.IsExportToPdfSupported(purchaseInfo);

            IsOneOff = purchaseVerifier.IsOneOff(purchaseInfo, out string oneOffEdition);
            OneOffEdition = oneOffEdition;

            // The IDs are replaced wholesale, so IDs from an earlier purchase do not remain.
            subscriptionsWithFullSlots.Clear();
            subscriptionsWithFullSlots.AddRange(purchaseInfo.SubscriptionsWithFullSlots.Select(fullSubscription => fullSubscription.Id));

            // View mode is recomputed once all flags are final, which also covers changes that do
            // not go through the IsPremium setter.
            UpdateViewMode();

            ApplicationModeSnapshot newMode = CreateModeSnapshot();
            FireModeChangedIfNeeded(oldMode, newMode);
        }

        /// <summary>
        /// Virtual hook that builds the event arguments and raises ModeChanged. Nothing is raised
        /// when there are no subscribers.
        /// </summary>
        protected virtual void OnModeChanged(ApplicationModeSnapshot oldSnapshot, ApplicationModeSnapshot newSnapshot)
        {
            var e = new ApplicationModeChangedEventArgs(oldSnapshot, newSnapshot);
            ModeChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Captures the current public mode state, including derived values such as CanUpgrade and
        /// IsInWinback. IsInWinback is computed from the provider's current time.
        /// </summary>
        private ApplicationModeSnapshot CreateModeSnapshot()
        {
            return new ApplicationModeSnapshot(
                isPremium: IsPremium,
                isFree: IsFree,
                isPremiumExpired: IsPremiumExpired,
                isRestrictedByDeviceLimit: IsRestrictedByDeviceLimit,
                isViewMode: ViewMode.IsViewMode,
                isOneOff: IsOneOff,
                isPreviousOneOff: IsPreviousOneOff,
                isPdfConvertSupported: IsPdfConvertSupported,
                isDocumentReadOnly: isDocumentReadOnly,
                isDocumentCreatedInThisSession: isDocumentCreatedInThisSession,
                isPdfEditingSupported: IsPdfEditingSupported,
                isEditFormsPdfSupported: IsEditFormsPdfSupported,
                oneOffEdition: OneOffEdition,
                isAppleiWorkFileConvertSupported: IsAppleiWorkFileConvertSupported,
                isAndroidSupported: IsAndroidSupported,
                isIOSSupported: IsIOSSupported,
                isTranslationSupported: IsTranslationSupported,
                storageSize: StorageSize,
                hasExpiringSubscriptions: HasExpiringSubscriptions,
                hasExpiredSubscriptions: HasExpiredSubscriptions,
                canUpgradeSubscription: CanUpgradeSubscription,
                isUltimate: IsUltimate,
                canUpgrade: CanUpgrade,
                hasAnyProductPremiumFeature: HasAnyProductPremiumFeature,
                inTrial: InTrial,
                isStandaloneTrial: IsStandaloneTrial,
                isInWinback: IsInWinback,
                isOCRSupported: IsOCRSupported,
                isRedactSupported: IsRedactSupported,
                isEvrotrustSupported: IsEvrotrustSupported,
                isExportToPdfSupported: IsExportToPdfSupported,
                ownedAddOns: OwnedAddOns);
        }

        /// <summary>
        /// Does nothing when the snapshots compare equal. Otherwise it queues the notification work
        /// on the UI dispatcher, so handlers run after the caller returns.
        /// </summary>
        private void FireModeChangedIfNeeded(ApplicationModeSnapshot oldModeSnapshot, ApplicationModeSnapshot newModeSnapshot)
        {
            if (!ApplicationModeSnapshot.AreEqual(newModeSnapshot, oldModeSnapshot))
            {
                // Everything inside runs later on the UI thread. Reads of live properties here see
                // whatever state exists when the action runs.
                uiDispatcher.InvokeAsync(() =>
                {
                    if (oldModeSnapshot.IsPremium != newModeSnapshot.IsPremium)
                    {
                        // The tag manager is updated only on a premium flip. It receives the live
                        // IsPremium value, not the value stored in the snapshot.
                        tagManagerSetup.UpdateAppMode(IsPremium);
                    }

                    OnModeChanged(oldModeSnapshot, newModeSnapshot);
                });
            }
        }

        /// <summary>
        /// A new view-mode configuration can switch view mode, so it gets the full snapshot,
        /// recompute and compare sequence.
        /// </summary>
        private void ViewModeProviderConfigChanged(object sender, EventArgs e)
        {
            ApplicationModeSnapshot oldMode = CreateModeSnapshot();

            viewModeConfig = viewModeProvider.GetViewModeConfig();

            UpdateViewMode();

            ApplicationModeSnapshot newMode = CreateModeSnapshot();
            FireModeChangedIfNeeded(oldMode, newMode);
        }

        /// <summary>
        /// Only the watermark setting depends on the save config, and it is outside the snapshot,
        /// so no ModeChanged is raised here.
        /// </summary>
        private void SaveProviderConfigChanged(object sender, EventArgs e)
        {
            saveConfig = saveProvider.GetSaveConfig();

            RaisePropertyChanged(nameof(SaveWithWatermark));
        }
    }

    /// <summary>
    /// Carries the mode state from before and after a single change, so receivers can compare
    /// individual fields.
    /// </summary>
    public class ApplicationModeChangedEventArgs : EventArgs
    {
        public ApplicationModeChangedEventArgs(ApplicationModeSnapshot oldMode, ApplicationModeSnapshot newMode)
        {
            OldMode = oldMode;
            NewMode = newMode;
        }

        public ApplicationModeSnapshot OldMode { get; }

        public ApplicationModeSnapshot NewMode { get; }
    }
}
