#nullable enable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using QuareFen.BrivoVia.Data;
using QuareFen.BrivoVia.Services;
using OfficeSuite.BrivoVia.Data;
using MiraLor.BrivoVia;

namespace MiraLor.AppMode
{
   /// <summary>
   /// Current entitlement state of the application, combining premium, winback and change
   /// notification.
   /// </summary>
   public interface IApplicationMode : IPremiumService, QuareFen.Monetization.Premium.IPremiumState, IWinbackStatus, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when the application mode changes, separately from property change notifications.
        /// </summary>
        event EventHandler<ApplicationModeChangedEventArgs> ModeChanged;

        /// <summary>
        /// True when the entitlement comes from a one-off edition rather than a subscription.
        /// </summary>
        bool IsOneOff { get; }

        bool IsPreviousOneOff { get; }

        string PreviousOneOffEdition { get; }

        string OneOffEdition { get; }

        bool HasAnyProductPremiumFeature { get; }

        bool IsFree { get; }

        bool IsPremiumExpired { get; }

        bool IsRestrictedByDeviceLimit { get; }

        ViewModeViewModel ViewMode { get; }

        bool SaveWithWatermark { get; }

        bool IsPdfConvertSupported { get; }

        bool IsPdfEditingSupported { get; }

        bool IsAppleiWorkFileConvertSupported { get; }

        bool IsIOSSupported { get; }

        bool IsAndroidSupported { get; }

        /// <summary>
        /// Returns the current file size limit the user has.
        /// </summary>
        long StorageSize { get; }

        /// <summary>
        /// Purchase details last supplied through UpdateBrivoViaPurchase.
        /// </summary>
        IPurchaseInfo Purchase { get; }

        IEnumerable<string> OwnedAddOns { get; }

        IEnumerable<SubscriptionResult> Subscriptions { get; }

        IEnumerable<string> SubscriptionsWithFullSlots { get; }

        bool HasExpiringSubscriptions { get; }

        /// <summary>
        /// True when an expiring subscription is the trial started without a card (its origin is
        /// the registration trial's).
        /// </summary>
        bool HasTrialWithoutCardExpiringSubscription { get; }

        /// <summary>
        /// True while the user is in the trial started without a card.
        /// </summary>
        bool IsTrialWithoutCard { get; }

        /// <summary>
        /// True when the most recently expired subscription is the trial started without a card.
        /// </summary>
        bool HasTrialWithoutCardExpiredSubscription { get; }

        bool HasExpiredSubscriptions { get; }

        /// <summary>
        /// Replaces the purchase, login state and subscriptions together, so derived flags are
        /// recalculated from one consistent set.
        /// </summary>
        void UpdateBrivoViaPurchase(IPurchaseInfo purchaseInfo,
            bool isUserLogged,
            IEnumerable<SubscriptionResult> subscriptions);

        void UpdateDocumentIsReadOnly(bool readOnly);

        void UpdateIsDocumentCreatedInThisSession(bool isCreatedInThisSession);

        /// <summary>
        /// Try pattern: returns false when no matching subscription exists, leaving the out value
        /// unusable.
        /// </summary>
        bool TryGetLatestExpiringSubscription(out ExpiringSubscription subscription);

        bool TryGetLastExpiredSubscription(out ExpiredSubscription subscription);

        bool TryGetStandaloneTrial(out SubscriptionResult standaloneTrial);

        bool IsNonConvertingUser();

        /// <summary>
        /// Some users can have upgraded via a key activation and cannot
        /// further upgrade using the in-app purchases.
        /// </summary>
        bool CanUpgrade { get; }

        /// <summary>
        /// Feature flags below are per feature, so one can be true while IsFree is also true.
        /// </summary>
        bool IsUltimate { get; }

        bool IsEditFormsPdfSupported { get; }

        bool IsPaidEnginesPdfConvertSupported { get; }

        bool CanUpgradeSubscription { get; }

        bool IsConvertDocumentsToPdfSupported { get; }

        /// <summary>
        /// Whether the user is entitled to translate docs or not.
        /// </summary>
        bool IsTranslationSupported { get; }

        bool IsAIAssistantSupported { get; }

        bool InTrial { get; }

        bool IsOCRSupported { get; } 

        bool IsRedactSupported { get; }

        bool IsEvrotrustSupported { get; }

        bool IsExportToPdfSupported { get; }
    }
}
