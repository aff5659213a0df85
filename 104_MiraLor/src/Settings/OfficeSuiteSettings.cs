/*
 * Maps the office suite settings tree, rooted at IOfficeSuiteSettings, onto the JSON settings
 * base. One override builds the proxy object for each settings interface, one describes each type
 * a property can have, and one returns each interface's property list. All three dispatch on exact
 * Type equality, so a derived or unlisted type never matches and ends in
 * InvalidOperationException. The tree holds object collections of IPurchaseInfoSettings, IFeature
 * and IInAppTrialAvailabilitySettings, plus a string collection. Each closed collection type and
 * each of those item interfaces has a separate entry in every chain.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Collections.Generic;
using MiraLor.Settings.UWP;
using MiraLor.WindowsStore.Settings;

namespace MiraLor.Settings
{
    internal class OfficeSuiteSettings : JsonSettings<IOfficeSuiteSettings>
    {
        public OfficeSuiteSettings(ILogger logger, string fileName) : base(logger, fileName)
        {
        }

        /// <summary>
        /// Wraps the given interceptor in the Impl class for the requested interface, creating a
        /// new proxy on each call. Only interfaces and closed collection types are accepted here,
        /// never plain values.
        /// </summary>
        protected override object CreateInterfaceProxy(Type type, InterfaceInterceptor interfaceInterceptor)
        {
            if (type == typeof(IOfficeSuiteSettings))
            {
                return new IOfficeSuiteSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldWelcomeDialogSettings))
            {
                return new IOldWelcomeDialogSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldGoPremiumDialogSettings))
            {
                return new IOldGoPremiumDialogSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldPromotionsSettings))
            {
                return new IOldPromotionsSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldTrialDialogSettings))
            {
                return new IOldTrialDialogSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldGeneralOfficeSettings))
            {
                return new IOldGeneralOfficeSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldMicrosoftStoreSettings))
            {
                return new IOldMicrosoftStoreSettingsImpl(interfaceInterceptor);
            }
            // All four collection branches reuse IItemCollectionImpl<T>. Because typeof compares
            // closed generic types, IItemCollection<string> and IItemCollection<IFeature> are
            // distinct and each needs its own branch.
            if (type == typeof(IItemCollection<string>))
            {
                return new IItemCollectionImpl<string>(interfaceInterceptor);
            }
            if (type == typeof(IItemCollection<IPurchaseInfoSettings>))
            {
                return new IItemCollectionImpl<IPurchaseInfoSettings>(interfaceInterceptor);
            }
            // IPurchaseInfoSettings is the item type CreateTypeInfo gives its collection and has
            // its own proxy branch right after the collection's. IFeature and
            // IInAppTrialAvailabilitySettings follow the same pairing below.
            if (type == typeof(IPurchaseInfoSettings))
            {
                return new IPurchaseInfoSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IItemCollection<IFeature>))
            {
                return new IItemCollectionImpl<IFeature>(interfaceInterceptor);
            }
            if (type == typeof(IFeature))
            {
                return new IFeatureImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldCollaborationSettings))
            {
                return new IOldCollaborationSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldTrialAvailabilitiesSettings))
            {
                return new IOldTrialAvailabilitiesSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IItemCollection<IInAppTrialAvailabilitySettings>))
            {
                return new IItemCollectionImpl<IInAppTrialAvailabilitySettings>(interfaceInterceptor);
            }
            if (type == typeof(IInAppTrialAvailabilitySettings))
            {
                return new IInAppTrialAvailabilitySettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldWinBackSettings))
            {
                return new IOldWinBackSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IPeriod))
            {
                return new IPeriodImpl(interfaceInterceptor);
            }
            if (type == typeof(IDisplaySettings))
            {
                return new IDisplaySettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldAuthorSettings))
            {
                return new IOldAuthorSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldStartupLoginSettings))
            {
                return new IOldStartupLoginSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldCrossPromoSettings))
            {
                return new IOldCrossPromoSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldTagManagerSettings))
            {
                return new IOldTagManagerSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldTranslationSettings))
            {
                return new IOldTranslationSettingsImpl(interfaceInterceptor);
            }

            if (type == typeof(IOldPlatformWarningSettings))
            {
                return new IOldPlatformWarningSettingsImpl(interfaceInterceptor);
            }
                
            if (type == typeof(IOldRateUsSettings))
            {
                return new IOldRateUsSettingsImpl(interfaceInterceptor);
            }
            
            // Reached for any unlisted type, including value types that CreateTypeInfo does map,
            // such as bool, DateTime, string or AuthorType?.
            throw new InvalidOperationException("Invalid interface type");
        }

        /// <summary>
        /// Describes each type with one of four TypeInfo shapes. Nested settings interfaces use
        /// (type, null, false, true, false), collections use (type, itemType, true, true, false),
        /// AuthorType? uses (type, null, false, false, true), and plain values use the one-argument
        /// form. The list covers every interface and collection that CreateInterfaceProxy builds,
        /// plus the value types their properties use.
        /// </summary>
        protected override QuareFen.Configuration.Core.TypeInfo CreateTypeInfo(Type type)
        {
            if (type == typeof(IOfficeSuiteSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldWelcomeDialogSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldGoPremiumDialogSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldPromotionsSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldTrialDialogSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldGeneralOfficeSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldMicrosoftStoreSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldCollaborationSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldTrialAvailabilitiesSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldWinBackSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IDisplaySettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            // Value types are interleaved with the interfaces here. Since each comparison is exact
            // and no two branches overlap, moving an entry only changes how many comparisons run
            // before it.
            if (type == typeof(int))
                return new QuareFen.Configuration.Core.TypeInfo(type);
            if (type == typeof(IOldStartupLoginSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldCrossPromoSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldTagManagerSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldTranslationSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldPlatformWarningSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldRateUsSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(bool))
                return new QuareFen.Configuration.Core.TypeInfo(type);
            if (type == typeof(System.DateTime))
                return new QuareFen.Configuration.Core.TypeInfo(type);
            // HardwareAccelerationSetting and PurchaseInfoStatus take the plain one-argument form
            // like bool or string, unlike AuthorType? further down.
            if (type == typeof(HardwareAccelerationSetting))
                return new QuareFen.Configuration.Core.TypeInfo(type);
            if (type == typeof(string))
                return new QuareFen.Configuration.Core.TypeInfo(type);
            // The string collection names string as its item type, which has its own plain entry
            // just above.
            if (type == typeof(IItemCollection<string>))
                return new QuareFen.Configuration.Core.TypeInfo(type, typeof(string), true, true, false);
            if (type == typeof(IPurchaseInfoSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            // Each object collection passes its item interface as the second argument. That
            // interface has its own entry directly before the collection, as IFeature and
            // IInAppTrialAvailabilitySettings also show below.
            if (type == typeof(IItemCollection<IPurchaseInfoSettings>))
                return new QuareFen.Configuration.Core.TypeInfo(type, typeof(IPurchaseInfoSettings), true, true, false);
            if (type == typeof(OfficeSuite.BrivoVia.Data.PurchaseInfoStatus))
                return new QuareFen.Configuration.Core.TypeInfo(type);
            if (type == typeof(long))
                return new QuareFen.Configuration.Core.TypeInfo(type);
            if (type == typeof(IFeature))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IItemCollection<IFeature>))
                return new QuareFen.Configuration.Core.TypeInfo(type, typeof(IFeature), true, true, false);
            if (type == typeof(IInAppTrialAvailabilitySettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IItemCollection<IInAppTrialAvailabilitySettings>))
                return new QuareFen.Configuration.Core.TypeInfo(type, typeof(IInAppTrialAvailabilitySettings), true, true, false);
            if (type == typeof(IPeriod))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldAuthorSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            // AuthorType? is the only entry using false, false, true. As a Nullable<T> it is a
            // different Type from AuthorType, which has no mapping here and would throw.
            if (type == typeof(AuthorType?))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, false, true);

            // For example, a property typed as float, or as IItemCollection<int>, finds no branch
            // and ends here.
            throw new InvalidOperationException("Type mapping was not found");
        }

        /// <summary>
        /// Returns the static property list of the same Impl class that CreateInterfaceProxy uses
        /// for the type, so a proxy and its property list come from one class.
        /// </summary>
        protected override IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo(Type type)
        {
            if (type == typeof(IOfficeSuiteSettings))
                return IOfficeSuiteSettingsImpl.GetPropertyInfo();
            if (type == typeof(IOldWelcomeDialogSettings))
                return IOldWelcomeDialogSettingsImpl.GetPropertyInfo();
            if (type == typeof(IOldGoPremiumDialogSettings))
                return IOldGoPremiumDialogSettingsImpl.GetPropertyInfo();
            if (type == typeof(IOldPromotionsSettings))
                return IOldPromotionsSettingsImpl.GetPropertyInfo();
            if (type == typeof(IOldTrialDialogSettings))
                return IOldTrialDialogSettingsImpl.GetPropertyInfo();
            if (type == typeof(IOldGeneralOfficeSettings))
                return IOldGeneralOfficeSettingsImpl.GetPropertyInfo();
            if (type == typeof(IOldMicrosoftStoreSettings))
                return IOldMicrosoftStoreSettingsImpl.GetPropertyInfo();
            // The string collection's list comes from IItemCollectionImpl<string>, the same
            // generic class the other three collections close over with their item interfaces.
            if (type == typeof(IItemCollection<string>))
                return IItemCollectionImpl<string>.GetPropertyInfo();
            if (type == typeof(IItemCollection<IPurchaseInfoSettings>))
                return IItemCollectionImpl<IPurchaseInfoSettings>.GetPropertyInfo();
            if (type == typeof(IPurchaseInfoSettings))
                return IPurchaseInfoSettingsImpl.GetPropertyInfo();
            if (type == typeof(IItemCollection<IFeature>))
                return IItemCollectionImpl<IFeature>.GetPropertyInfo();
            if (type == typeof(IFeature))
                return IFeatureImpl.GetPropertyInfo();
            if (type == typeof(IOldCollaborationSettings))
                return IOldCollaborationSettingsImpl.GetPropertyInfo();
            if (type == typeof(IOldTrialAvailabilitiesSettings))
                return IOldTrialAvailabilitiesSettingsImpl.GetPropertyInfo();
            if (type == typeof(IItemCollection<IInAppTrialAvailabilitySettings>))
                return IItemCollectionImpl<IInAppTrialAvailabilitySettings>.GetPropertyInfo();
            if (type == typeof(IInAppTrialAvailabilitySettings))
                return IInAppTrialAvailabilitySettingsImpl.GetPropertyInfo();
            if (type == typeof(IOldWinBackSettings))
                return IOldWinBackSettingsImpl.GetPropertyInfo();
            if (type == typeof(IPeriod))
                return IPeriodImpl.GetPropertyInfo();
            if (type == typeof(IDisplaySettings))
                return IDisplaySettingsImpl.GetPropertyInfo();
            if (type == typeof(IOldAuthorSettings))
                return IOldAuthorSettingsImpl.GetPropertyInfo();
            if (type == typeof(IOldStartupLoginSettings))
                return IOldStartupLoginSettingsImpl.GetPropertyInfo();
            if (type == typeof(IOldCrossPromoSettings))
                return IOldCrossPromoSettingsImpl.GetPropertyInfo();
            if (type == typeof(IOldTagManagerSettings))
                return IOldTagManagerSettingsImpl.GetPropertyInfo();

            if (type == typeof(IOldTranslationSettings))
                return IOldTranslationSettingsImpl.GetPropertyInfo();

            if (type == typeof(IOldPlatformWarningSettings))
                return IOldPlatformWarningSettingsImpl.GetPropertyInfo();

            if (type == typeof(IOldRateUsSettings))
                return IOldRateUsSettingsImpl.GetPropertyInfo();
            


            // Reached for value types such as bool, string, long or AuthorType?, which have a
            // TypeInfo but no property list, and for any unlisted interface.
            throw new InvalidOperationException("Invalid interface type");
        }
    }
}
