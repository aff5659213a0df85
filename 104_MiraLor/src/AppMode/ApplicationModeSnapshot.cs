/*
 * Holds an immutable capture of the application's licensing and document state: premium, trial and
 * subscription flags, per-feature support flags, storage size, one-off edition and owned add-ons.
 * Each value is passed to the constructor and exposed through a get-only property, so a snapshot
 * does not change after creation. AreEqual compares two snapshots value by value, so two
 * separately built snapshots with matching values count as equal.
 */
using System.Collections.Generic;
using QuareFen.Extensions;

namespace MiraLor.AppMode
{
    public class ApplicationModeSnapshot
    {
        /// <summary>
        /// Takes one argument per property in a long positional list of mostly bool parameters, so
        /// callers must keep the exact order; swapping two neighbouring bools such as isOneOff and
        /// isPreviousOneOff still compiles and silently mislabels state.
        /// </summary>
        public ApplicationModeSnapshot(
            bool isPremium,
            bool isFree,
            bool isPremiumExpired,
            bool isRestrictedByDeviceLimit,
            bool isViewMode,
            bool isOneOff,
            bool isPreviousOneOff,
            bool isPdfConvertSupported,
            bool isDocumentReadOnly,
            bool isDocumentCreatedInThisSession,
            bool isPdfEditingSupported,
            bool isEditFormsPdfSupported,
            string oneOffEdition,
            bool isAppleiWorkFileConvertSupported,
            bool isAndroidSupported,
            bool isIOSSupported,
            bool isTranslationSupported,
            long storageSize,
            bool hasExpiringSubscriptions,
            bool hasExpiredSubscriptions,
            bool canUpgradeSubscription,
            bool isUltimate,
            bool canUpgrade,
            bool hasAnyProductPremiumFeature,
            bool inTrial,
            bool isStandaloneTrial,
            bool isInWinback,
            bool isOCRSupported,
            bool isRedactSupported,
            bool isEvrotrustSupported,
            bool isExportToPdfSupported,
            IEnumerable<string> ownedAddOns)
        {
            IsPremium = isPremium;
            IsFree = isFree;
            IsPremiumExpired = isPremiumExpired;
            IsRestrictedByDeviceLimit = isRestrictedByDeviceLimit;
            IsViewMode = isViewMode;
            IsOneOff = isOneOff;
            IsPreviousOneOff = isPreviousOneOff;
            IsPdfConvertSupported = isPdfConvertSupported;
            IsDocumentReadOnly = isDocumentReadOnly;
            IsDocumentCreatedInThisSession = isDocumentCreatedInThisSession;
            IsPdfEditingSupported = isPdfEditingSupported;
            // The assignment order here does not follow the parameter order, which does not matter
            // because each property is set from its own named argument.
            OneOffEdition = oneOffEdition;
            IsEditFormsPdfSupported = isEditFormsPdfSupported;
            IsAppleiWorkFileConvertSupported = isAppleiWorkFileConvertSupported;
            IsAndroidSupported  = isAndroidSupported;
            IsIOSSupported = isIOSSupported;
            IsTranslationSupported = isTranslationSupported;
            // StorageSize is the only numeric value in the snapshot and is stored as a long
            // exactly as passed.
            StorageSize = storageSize;
            HasExpiringSubscriptions = hasExpiringSubscriptions;
            HasExpiredSubscriptions = hasExpiredSubscriptions;
            CanUpgradeSubscription = canUpgradeSubscription;
            IsUltimate = isUltimate;
            CanUpgrade = canUpgrade;
            HasAnyProductPremiumFeature = hasAnyProductPremiumFeature;
            InTrial = inTrial;
            IsStandaloneTrial = isStandaloneTrial;
            IsInWinback = isInWinback;
            IsOCRSupported = isOCRSupported;
            IsRedactSupported = isRedactSupported;
            IsEvrotrustSupported = isEvrotrustSupported;
            IsExportToPdfSupported = isExportToPdfSupported;
            // The add-on sequence is stored as the reference the caller passed, with no null check
            // and no copy.
            OwnedAddOns = ownedAddOns;
        }

        public bool IsPremium { get; }
        public bool IsFree { get; }
        public bool IsPremiumExpired { get; }
        public bool IsRestrictedByDeviceLimit { get; }
        public bool IsViewMode { get; }
        public bool IsDocumentReadOnly { get; }
        public bool IsDocumentCreatedInThisSession { get; }
        public bool IsOneOff { get; }
        public bool IsPreviousOneOff { get; }
        public bool IsPdfConvertSupported { get; }
        public bool IsPdfEditingSupported { get; }
        public bool IsEditFormsPdfSupported { get; }
        public string OneOffEdition { get; }
        public bool IsAndroidSupported { get; }
        public bool IsIOSSupported { get; }
        public bool IsTranslationSupported { get; }
        public long StorageSize { get; }
        public bool IsAppleiWorkFileConvertSupported { get; }
        public bool HasExpiringSubscriptions { get; }
        public bool HasExpiredSubscriptions { get; }
        public bool CanUpgradeSubscription { get; }
        public bool IsInWinback { get; }
        public bool IsOCRSupported { get; }
        public bool IsRedactSupported { get; }
        public bool IsEvrotrustSupported { get; }
        public bool IsExportToPdfSupported { get; }
        public bool IsUltimate { get; }
        public bool CanUpgrade { get; }
        public bool HasAnyProductPremiumFeature { get; }
        public bool InTrial { get; }
        public bool IsStandaloneTrial { get; }
        public IEnumerable<string> OwnedAddOns { get; }

        /// <summary>
        /// Compares two snapshots that may each be null; a property added to the constructor takes
        /// part in equality only if it also gets its own term in the chain below.
        /// </summary>
        public static bool AreEqual(ApplicationModeSnapshot snapshot1, ApplicationModeSnapshot snapshot2)
        {
            // The class defines no operator overload, so == is reference equality: the same
            // instance, or both null, returns true at once.
            if (snapshot1 == snapshot2)
                return true;

            // If exactly one argument is null the chain stops at the null checks and returns
            // false. The scalar properties are compared with static object.Equals, which compares
            // the boxed bools and the long by value and OneOffEdition as a string, so null and
            // empty editions differ. The && chain stops at the first difference; for example, two
            // snapshots alike except StorageSize 10 and 20 return false at the StorageSize term.
            // Owned add-ons are compared last with SequenceCompare from the extensions library.
            return snapshot1 != null && snapshot2 != null &&
                   Equals(snapshot1.IsPremium, snapshot2.IsPremium) &&
                   Equals(snapshot1.IsFree, snapshot2.IsFree) &&
                   Equals(snapshot1.IsPremiumExpired, snapshot2.IsPremiumExpired) &&
                   Equals(snapshot1.IsRestrictedByDeviceLimit, snapshot2.IsRestrictedByDeviceLimit) &&
                   Equals(snapshot1.IsViewMode, snapshot2.IsViewMode) &&
                   Equals(snapshot1.IsPdfConvertSupported, snapshot2.IsPdfConvertSupported) &&
                   Equals(snapshot1.IsOneOff, snapshot2.IsOneOff) &&
                   Equals(snapshot1.IsPreviousOneOff, snapshot2.IsPreviousOneOff) &&
                   Equals(snapshot1.IsPdfEditingSupported, snapshot2.IsPdfEditingSupported) &&
                   Equals(snapshot1.OneOffEdition, snapshot2.OneOffEdition) &&
                   Equals(snapshot1.IsDocumentReadOnly, snapshot2.IsDocumentReadOnly) &&
                   Equals(snapshot1.IsDocumentCreatedInThisSession, snapshot2.IsDocumentCreatedInThisSession) &&
                   Equals(snapshot1.IsAppleiWorkFileConvertSupported, snapshot2.IsAppleiWorkFileConvertSupported) &&
                   Equals(snapshot1.IsAndroidSupported, snapshot2.IsAndroidSupported) &&
                   Equals(snapshot1.IsIOSSupported, snapshot2.IsIOSSupported) &&
                   Equals(snapshot1.IsTranslationSupported, snapshot2.IsTranslationSupported) &&
                   Equals(snapshot1.StorageSize, snapshot2.StorageSize) &&
                   Equals(snapshot1.InTrial, snapshot2.InTrial) &&
                   Equals(snapshot1.HasExpiringSubscriptions, snapshot2.HasExpiringSubscriptions) &&
                   Equals(snapshot1.HasExpiredSubscriptions, snapshot2.HasExpiredSubscriptions) &&
                   Equals(snapshot1.CanUpgradeSubscription, snapshot2.CanUpgradeSubscription) &&
                   Equals(snapshot1.IsUltimate, snapshot2.IsUltimate) &&
                   Equals(snapshot1.IsInWinback, snapshot2.IsInWinback) &&
                   Equals(snapshot1.HasAnyProductPremiumFeature, snapshot2.HasAnyProductPremiumFeature) &&
                   Equals(snapshot1.IsStandaloneTrial, snapshot2.IsStandaloneTrial) &&
                   Equals(snapshot1.IsOCRSupported, snapshot2.IsOCRSupported) &&
                   Equals(snapshot1.IsRedactSupported, snapshot2.IsRedactSupported) &&
                   Equals(snapshot1.IsEvrotrustSupported, snapshot2.IsEvrotrustSupported) &&
                   Equals(snapshot1.IsExportToPdfSupported, snapshot2.IsExportToPdfSupported) &&
                   Equals(snapshot1.IsEditFormsPdfSupported, snapshot2.IsEditFormsPdfSupported) &&
                   snapshot1.OwnedAddOns.SequenceCompare(snapshot2.OwnedAddOns);
        }
    }
}
