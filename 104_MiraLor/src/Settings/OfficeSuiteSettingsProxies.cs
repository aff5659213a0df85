/*
 * Implements settings interfaces as proxies that forward every property read, property write and
 * event subscription to an InterfaceInterceptor given at construction, through the helpers
 * inherited from InterfaceProxyBase. Each accessor sends the member's name as a string, plus the
 * interface that declares it, and each getter casts the returned object back to the declared type.
 * Each class also has a static GetPropertyInfo that builds a descriptor list once and then reuses
 * it; the list names every property with its type and, in one class, its default.
 * IOfficeSuiteSettingsImpl is the root and returns nested settings groups, several of whose
 * proxies follow it in this file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using MiraLor.Settings.UWP;

namespace MiraLor.Settings
{

    /// <summary>
    /// Root proxy: all of its properties but MigrateVersion are nested settings groups, and it
    /// stores no values itself.
    /// </summary>
    internal class IOfficeSuiteSettingsImpl : InterfaceProxyBase, IOfficeSuiteSettings
    {
        /// <summary>
        /// PropertyInfo here is the QuareFen Box type, since the list is filled from new
        /// List&lt;QuareFen.Configuration.Core.Box.PropertyInfo&gt;. The field is null until the
        /// first GetPropertyInfo call and is never reset after that.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;

        /// <summary>
        /// The class keeps no state besides what the base holds, so all of its behaviour comes from
        /// the interceptor passed here.
        /// </summary>
        public IOfficeSuiteSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        /// <summary>
        /// OLD WELCOME DIALOG SETTINGS, USE Onboarding.Welcome instead
        /// </summary>
        public IOldWelcomeDialogSettings WelcomeDialog
        {
            // The name string and typeof(IOfficeSuiteSettings) identify the member to the
            // interceptor. The compiler does not check the string, so it must match the property
            // name and the entry added in GetPropertyInfo.
            get
            {
                return (IOldWelcomeDialogSettings)InvokePropertyGetter("WelcomeDialog", typeof(IOfficeSuiteSettings));
            }
            // The value goes to the interceptor as is, and may be null because the property type
            // is an interface. Whatever is done with it is decided there.
            set
            {
                InvokePropertySetter("WelcomeDialog", value, typeof(IOfficeSuiteSettings));
            }
        }

        /// <summary>
        /// OLD GO PREMIUM DIALOG SETTINGS, USE IPC instead
        /// </summary>
        public IOldGoPremiumDialogSettings GoPremium
        {
            get
            {
                // This is a reference cast: a null result stays null, and an object of an
                // unrelated type throws InvalidCastException.
                return (IOldGoPremiumDialogSettings)InvokePropertyGetter("GoPremium", typeof(IOfficeSuiteSettings));
            }
            set
            {
                InvokePropertySetter("GoPremium", value, typeof(IOfficeSuiteSettings));
            }
        }

        /// <summary>
        /// OLD PROMOTIONS SETTINGS, USE CrossPromo instead
        /// </summary>
        public IOldPromotionsSettings Promotions
        {
            get
            {
                // Same forwarding as the groups above, with the name "Promotions".
                return (IOldPromotionsSettings)InvokePropertyGetter("Promotions", typeof(IOfficeSuiteSettings));
            }
            set
            {
                InvokePropertySetter("Promotions", value, typeof(IOfficeSuiteSettings));
            }
        }

        /// <summary>
        /// OLD TRIAL SETTINGS, USE trial reminder instead
        /// </summary>
        public IOldTrialDialogSettings TrialDialog
        {
            get
            {
                // Returns the trial dialog group; its proxy class further down exposes a single
                // DateTime.
                return (IOldTrialDialogSettings)InvokePropertyGetter("TrialDialog", typeof(IOfficeSuiteSettings));
            }
            set
            {
                InvokePropertySetter("TrialDialog", value, typeof(IOfficeSuiteSettings));
            }
        }

        /// <summary>
        /// OLD GENERAL OFFICE SETTINGS, USE SimpleExcel,etc instead
        /// </summary>
        public IOldGeneralOfficeSettings GeneralOfficeSettings
        {
            get
            {
                // The group returned here has its own change-notification event when it is an
                // IOldGeneralOfficeSettingsImpl, but this getter does not depend on that.
                return (IOldGeneralOfficeSettings)InvokePropertyGetter("GeneralOfficeSettings", typeof(IOfficeSuiteSettings));
            }
            set
            {
                InvokePropertySetter("GeneralOfficeSettings", value, typeof(IOfficeSuiteSettings));
            }
        }

        /// <summary>
        /// Has no summary, but it is forwarded in the same way as the other groups, with
        /// IOfficeSuiteSettings as the declaring type.
        /// </summary>
        public IOldMicrosoftStoreSettings MicrosoftStoreSettings
        {
            get
            {
                return (IOldMicrosoftStoreSettings)InvokePropertyGetter("MicrosoftStoreSettings", typeof(IOfficeSuiteSettings));
            }
            set
            {
                InvokePropertySetter("MicrosoftStoreSettings", value, typeof(IOfficeSuiteSettings));
            }
        }

        /// <summary>
        /// OLD COLLABORATION SETTINGS, USE ExeShared
        /// </summary>
        public IOldCollaborationSettings Collaboration
        {
            get
            {
                return (IOldCollaborationSettings)InvokePropertyGetter("Collaboration", typeof(IOfficeSuiteSettings));
            }
            set
            {
                InvokePropertySetter("Collaboration", value, typeof(IOfficeSuiteSettings));
            }
        }

        /// <summary>
        /// OLD TRIAL SETTINGS, USE Trial Availability
        /// </summary>
        public IOldTrialAvailabilitiesSettings TrialSettings
        {
            get
            {
                // The property is named TrialSettings, but its type is
                // IOldTrialAvailabilitiesSettings. The descriptor below uses the same name and
                // type.
                return (IOldTrialAvailabilitiesSettings)InvokePropertyGetter("TrialSettings", typeof(IOfficeSuiteSettings));
            }
            set
            {
                InvokePropertySetter("TrialSettings", value, typeof(IOfficeSuiteSettings));
            }
        }

        public IOldWinBackSettings WinBackSettings
        {
            get
            {
                return (IOldWinBackSettings)InvokePropertyGetter("WinBackSettings", typeof(IOfficeSuiteSettings));
            }
            set
            {
                InvokePropertySetter("WinBackSettings", value, typeof(IOfficeSuiteSettings));
            }
        }

        /// <summary>
        /// Display is forwarded in the same way; its descriptor entry is typed IDisplaySettings.
        /// </summary>
        public IDisplaySettings Display
        {
            get
            {
                return (IDisplaySettings)InvokePropertyGetter("Display", typeof(IOfficeSuiteSettings));
            }
            set
            {
                InvokePropertySetter("Display", value, typeof(IOfficeSuiteSettings));
            }
        }

        /// <summary>
        /// The only scalar on the root proxy.
        /// </summary>
        public int MigrateVersion
        {
            get
            {
                // Unboxing needs a boxed int from the interceptor. A null or a boxed value of
                // another type, such as long, fails at this cast instead of converting.
                return (int)InvokePropertyGetter("MigrateVersion", typeof(IOfficeSuiteSettings));
            }
            set
            {
                InvokePropertySetter("MigrateVersion", value, typeof(IOfficeSuiteSettings));
            }
        }

        public IOldStartupLoginSettings StartupLoginSettings
        {
            get
            {
                return (IOldStartupLoginSettings)InvokePropertyGetter("StartupLoginSettings", typeof(IOfficeSuiteSettings));
            }
            set
            {
                InvokePropertySetter("StartupLoginSettings", value, typeof(IOfficeSuiteSettings));
            }
        }

        /// <summary>
        /// The remaining groups from here down all follow the same getter and setter pattern with
        /// their own name strings.
        /// </summary>
        public IOldCrossPromoSettings CrossPromoSettings
        {
            get
            {
                return (IOldCrossPromoSettings)InvokePropertyGetter("CrossPromoSettings", typeof(IOfficeSuiteSettings));
            }
            set
            {
                InvokePropertySetter("CrossPromoSettings", value, typeof(IOfficeSuiteSettings));
            }
        }

        public IOldTagManagerSettings TagManagerSettings
        {
            get
            {
                return (IOldTagManagerSettings)InvokePropertyGetter("TagManagerSettings", typeof(IOfficeSuiteSettings));
            }
            set
            {
                InvokePropertySetter("TagManagerSettings", value, typeof(IOfficeSuiteSettings));
            }
        }

        public IOldTranslationSettings TranslationSettings
        {
            get
            {
                return (IOldTranslationSettings)InvokePropertyGetter("TranslationSettings", typeof(IOfficeSuiteSettings));
            }
            set
            {
                InvokePropertySetter("TranslationSettings", value, typeof(IOfficeSuiteSettings));
            }
        }

        public IOldPlatformWarningSettings PlatformWarningSettings
        {
            get
            {
                return (IOldPlatformWarningSettings)InvokePropertyGetter("PlatformWarningSettings", typeof(IOfficeSuiteSettings));
            }
            set
            {
                InvokePropertySetter("PlatformWarningSettings", value, typeof(IOfficeSuiteSettings));
            }
        }

        /// <summary>
        /// The last property, matching the last descriptor added in GetPropertyInfo.
        /// </summary>
        public IOldRateUsSettings RateUsSettings
        {
            get
            {
                return (IOldRateUsSettings)InvokePropertyGetter("RateUsSettings", typeof(IOfficeSuiteSettings));
            }
            set
            {
                InvokePropertySetter("RateUsSettings", value, typeof(IOfficeSuiteSettings));
            }
        }

        /// <summary>
        /// Static, so it can be called without an instance. It returns 17 descriptors, one for each
        /// property above, in declaration order.
        /// </summary>
        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            // The null check on the static field is what limits building to the first call. Later
            // calls skip straight to the return.
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();


                // Each descriptor pairs a name with the type that the matching getter casts to.
                // Both trailing arguments are null here, unlike the general office descriptors,
                // where the last one carries a default.
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("WelcomeDialog", typeof(IOldWelcomeDialogSettings), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("GoPremium", typeof(IOldGoPremiumDialogSettings), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("Promotions", typeof(IOldPromotionsSettings), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("TrialDialog", typeof(IOldTrialDialogSettings), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("GeneralOfficeSettings", typeof(IOldGeneralOfficeSettings), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("MicrosoftStoreSettings", typeof(IOldMicrosoftStoreSettings), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("Collaboration", typeof(IOldCollaborationSettings), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("TrialSettings", typeof(IOldTrialAvailabilitiesSettings), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("WinBackSettings", typeof(IOldWinBackSettings), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("Display", typeof(IDisplaySettings), null, null));
                // The only value-typed entry in this list, matching the int unboxed by the
                // MigrateVersion getter.
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("MigrateVersion", typeof(int), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("StartupLoginSettings", typeof(IOldStartupLoginSettings), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("CrossPromoSettings", typeof(IOldCrossPromoSettings), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("TagManagerSettings", typeof(IOldTagManagerSettings), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("TranslationSettings", typeof(IOldTranslationSettings), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("PlatformWarningSettings", typeof(IOldPlatformWarningSettings), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("RateUsSettings", typeof(IOldRateUsSettings), null, null));
            }

            // Every call returns the same list instance, typed as IEnumerable, so all callers
            // share one cache.
            return propertyInfos;
        }
    }

    /// <summary>
    /// Proxy for a group that holds a single bool flag.
    /// </summary>
    internal class IOldWelcomeDialogSettingsImpl : InterfaceProxyBase, IOldWelcomeDialogSettings
    {
        /// <summary>
        /// Each proxy class declares its own static cache, so descriptor lists from different
        /// classes never mix.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;

        public IOldWelcomeDialogSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        /// <summary>
        /// Welcome dialog
        /// </summary>
        public bool IsWelcomeDialogDisplayed
        {
            get
            {
                // The interceptor must return a boxed bool here. A null fails at the unboxing cast
                // rather than yielding false.
                return (bool)InvokePropertyGetter("IsWelcomeDialogDisplayed", typeof(IOldWelcomeDialogSettings));
            }
            set
            {
                InvokePropertySetter("IsWelcomeDialogDisplayed", value, typeof(IOldWelcomeDialogSettings));
            }
        }

        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();


                // The one descriptor, typed bool to match the getter's cast.
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("IsWelcomeDialogDisplayed", typeof(bool), null, null));
            }

            return propertyInfos;
        }
    }

    /// <summary>
    /// Proxy for a group holding a DateTime and an int counter.
    /// </summary>
    internal class IOldGoPremiumDialogSettingsImpl : InterfaceProxyBase, IOldGoPremiumDialogSettings
    {
        private static List<PropertyInfo> propertyInfos;

        public IOldGoPremiumDialogSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        /// <summary>
        /// Last time the GoPremium dialog was opened
        /// </summary>
        public DateTime LastTimeDisplay
        {
            get
            {
                // Unboxes to DateTime, so the stored value must come back as a boxed DateTime and
                // not, for example, a string.
                return (DateTime)InvokePropertyGetter("LastTimeDisplay", typeof(IOldGoPremiumDialogSettings));
            }
            set
            {
                InvokePropertySetter("LastTimeDisplay", value, typeof(IOldGoPremiumDialogSettings));
            }
        }

        /// <summary>
        /// Number of times the GoPromium dialog was opened
        /// </summary>
        public int CountOfViews
        {
            get
            {
                // Same unboxing rule as the DateTime above, here for a boxed int.
                return (int)InvokePropertyGetter("CountOfViews", typeof(IOldGoPremiumDialogSettings));
            }
            set
            {
                InvokePropertySetter("CountOfViews", value, typeof(IOldGoPremiumDialogSettings));
            }
        }

        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();


                // Entries follow the declaration order: LastTimeDisplay first, then CountOfViews.
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("LastTimeDisplay", typeof(DateTime), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("CountOfViews", typeof(int), null, null));
            }

            return propertyInfos;
        }
    }

    /// <summary>
    /// Proxy for a group with one DateTime.
    /// </summary>
    internal class IOldPromotionsSettingsImpl : InterfaceProxyBase, IOldPromotionsSettings
    {
        private static List<PropertyInfo> propertyInfos;

        public IOldPromotionsSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        /// <summary>
        /// Last time the promotion was downloaded
        /// </summary>
        public DateTime LastPromotionDownloadTime
        {
            get
            {
                // A boxed DateTime is required, as in the other DateTime getters.
                return (DateTime)InvokePropertyGetter("LastPromotionDownloadTime", typeof(IOldPromotionsSettings));
            }
            set
            {
                InvokePropertySetter("LastPromotionDownloadTime", value, typeof(IOldPromotionsSettings));
            }
        }

        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();


                // The single entry matches the one property and its DateTime cast.
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("LastPromotionDownloadTime", typeof(DateTime), null, null));
            }

            return propertyInfos;
        }
    }

    /// <summary>
    /// Proxy for a group with one UTC timestamp.
    /// </summary>
    internal class IOldTrialDialogSettingsImpl : InterfaceProxyBase, IOldTrialDialogSettings
    {
        private static List<PropertyInfo> propertyInfos;

        public IOldTrialDialogSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        /// <summary>
        /// When did the trial save when the app first started
        /// </summary>
        public DateTime FirstStartWithTrialIncludedUtc
        {
            get
            {
                // Unboxed as DateTime. Nothing in this proxy checks or converts the DateTimeKind
                // implied by the Utc suffix.
                return (DateTime)InvokePropertyGetter("FirstStartWithTrialIncludedUtc", typeof(IOldTrialDialogSettings));
            }
            set
            {
                InvokePropertySetter("FirstStartWithTrialIncludedUtc", value, typeof(IOldTrialDialogSettings));
            }
        }

        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();


                // The descriptor is typed DateTime like the getter's cast.
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("FirstStartWithTrialIncludedUtc", typeof(DateTime), null, null));
            }

            return propertyInfos;
        }
    }

    /// <summary>
    /// Also implements INotifyPropertyChanged, but no code here raises PropertyChanged. Any change
    /// notification has to come through the interceptor.
    /// </summary>
    internal class IOldGeneralOfficeSettingsImpl : InterfaceProxyBase, INotifyPropertyChanged, IOldGeneralOfficeSettings
    {
        private static List<PropertyInfo> propertyInfos;

        public IOldGeneralOfficeSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        /// <summary>
        /// The event has custom add and remove accessors, so no handler list is kept in this class.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Passes typeof(INotifyPropertyChanged) rather than the settings interface because
                // that is the interface declaring the event.
                InvokeEventAdd("PropertyChanged", value, typeof(INotifyPropertyChanged));
            }
            remove
            {
                // Mirrors the add accessor with the same event name and declaring type.
                InvokeEventRemove("PropertyChanged", value, typeof(INotifyPropertyChanged));
            }
        }

        /// <summary>
        /// On start, the application will enable or disable hardware acceleration
        /// for views which support it, depending on the value of 
        /// IsHardwareAccelerationEnabled. This setting has effect on views only in
        /// Android N.
        /// 
        /// Note that the GPU is set globally for the entire app, and can be turned
        /// off and on separately for each view in an activity.
        /// </summary>
        public HardwareAccelerationSetting IsHardwareAccelerationEnabled
        {
            get
            {
                // Unboxes to the enum HardwareAccelerationSetting, so the interceptor must hand
                // back a boxed value of that enum.
                return (HardwareAccelerationSetting)InvokePropertyGetter("IsHardwareAccelerationEnabled", typeof(IOldGeneralOfficeSettings));
            }
            set
            {
                // The enum value is forwarded without any range check, so values outside the
                // declared members reach the interceptor too.
                InvokePropertySetter("IsHardwareAccelerationEnabled", value, typeof(IOldGeneralOfficeSettings));
            }
        }

        /// <summary>
        /// If yes then the user received notifications by the application for files that he/she downloads.
        /// </summary>
        public bool ReceiveNotificationForDownloadedFiles
        {
            get
            {
                return (bool)InvokePropertyGetter("ReceiveNotificationForDownloadedFiles", typeof(IOldGeneralOfficeSettings));
            }
            set
            {
                InvokePropertySetter("ReceiveNotificationForDownloadedFiles", value, typeof(IOldGeneralOfficeSettings));
            }
        }

        /// <summary>
        /// These two descriptors, and no others in this file, carry a DefaultValueAttribute in the
        /// last constructor argument.
        /// </summary>
        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();


                // The default for the enum property is HardwareAccelerationSetting.Auto.
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("IsHardwareAccelerationEnabled", typeof(HardwareAccelerationSetting), null, new DefaultValueAttribute(HardwareAccelerationSetting.Auto)));
                // The default for the notification flag is true; every other bool descriptor in
                // the file passes null here.
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("ReceiveNotificationForDownloadedFiles", typeof(bool), null, new DefaultValueAttribute(true)));
            }

            return propertyInfos;
        }
    }

    /// <summary>
    /// Like the general office proxy, it exposes PropertyChanged only by forwarding subscriptions
    /// to the interceptor.
    /// </summary>
    internal class IOldCollaborationSettingsImpl : InterfaceProxyBase, INotifyPropertyChanged, IOldCollaborationSettings
    {
        private static List<PropertyInfo> propertyInfos;

        public IOldCollaborationSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Same event forwarding as the general office proxy, with INotifyPropertyChanged
                // as the declaring type.
                InvokeEventAdd("PropertyChanged", value, typeof(INotifyPropertyChanged));
            }
            remove
            {
                InvokeEventRemove("PropertyChanged", value, typeof(INotifyPropertyChanged));
            }
        }

        public int ProxyPort
        {
            get
            {
                // An unboxing cast, so the interceptor must return a boxed int; the proxy applies
                // no port range check.
                return (int)InvokePropertyGetter("ProxyPort", typeof(IOldCollaborationSettings));
            }
            set
            {
                InvokePropertySetter("ProxyPort", value, typeof(IOldCollaborationSettings));
            }
        }

        /// <summary>
        /// Has only a getter, so this proxy can't replace the collection object; callers work with
        /// the instance it returns.
        /// </summary>
        public IItemCollection<string> FileIdsWithEnabledAutoSave
        {
            get
            {
                // A reference cast to IItemCollection<string>: null passes through, and any other
                // collection type throws InvalidCastException.
                return (IItemCollection<string>)InvokePropertyGetter("FileIdsWithEnabledAutoSave", typeof(IOldCollaborationSettings));
            }
        }

        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();


                // Read-write and getter-only properties get the same descriptor shape, so a
                // descriptor does not show whether a setter exists.
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("ProxyPort", typeof(int), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("FileIdsWithEnabledAutoSave", typeof(IItemCollection<string>), null, null));
            }

            return propertyInfos;
        }
    }

    /// <summary>
    /// Proxy for a group combining a string id, a refresh time and a collection of per-app entries.
    /// </summary>
    internal class IOldTrialAvailabilitiesSettingsImpl : InterfaceProxyBase, IOldTrialAvailabilitiesSettings
    {
        private static List<PropertyInfo> propertyInfos;

        public IOldTrialAvailabilitiesSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        /// <summary>
        /// From where you make trial? (e.g. can be word, excel, pdf...),  all apps shares the same settings and id
        /// </summary>
        public string Id
        {
            get
            {
                // A reference cast to string, so a null from the interceptor reaches the caller as
                // null.
                return (string)InvokePropertyGetter("Id", typeof(IOldTrialAvailabilitiesSettings));
            }
            set
            {
                InvokePropertySetter("Id", value, typeof(IOldTrialAvailabilitiesSettings));
            }
        }

        public DateTime LastRefreshUtc
        {
            get
            {
                // Unboxes a DateTime, with the same requirement as the other DateTime getters.
                return (DateTime)InvokePropertyGetter("LastRefreshUtc", typeof(IOldTrialAvailabilitiesSettings));
            }
            set
            {
                InvokePropertySetter("LastRefreshUtc", value, typeof(IOldTrialAvailabilitiesSettings));
            }
        }

        /// <summary>
        /// Getter only, like the collaboration file-id list, so the collection cannot be replaced
        /// through this proxy.
        /// </summary>
        public IItemCollection<IInAppTrialAvailabilitySettings> InAppsTrialAvailabilities
        {
            get
            {
                // The element type is IInAppTrialAvailabilitySettings, matching the generic type
                // given in the descriptor below.
                return (IItemCollection<IInAppTrialAvailabilitySettings>)InvokePropertyGetter("InAppsTrialAvailabilities", typeof(IOldTrialAvailabilitiesSettings));
            }
        }

        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();


                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("Id", typeof(string), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("LastRefreshUtc", typeof(DateTime), null, null));
                // The descriptor's type must be exactly the closed generic
                // IItemCollection<IInAppTrialAvailabilitySettings> that the getter casts to.
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("InAppsTrialAvailabilities", typeof(IItemCollection<IInAppTrialAvailabilitySettings>), null, null));
            }

            // As in every class here, the list built on the first call is the one returned from
            // then on.
            return propertyInfos;
        }
    }
}
