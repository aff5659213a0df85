/*
 * Exposes trial availability data through ITrialAvailabilitiesSettings: a string Id, a refresh
 * time and a read-only collection of per-app entries typed as IInAppTrialAvailabilitySettings.
 * Each accessor forwards by name to InterfaceProxyBase. GetPropertyInfo returns a cached list of
 * all three properties, including the nested collection type.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using MiraLor.Settings.Contracts;
using System;
using System.Collections.Generic;
using PropertyInfo = QuareFen.Configuration.Core.Box.PropertyInfo;

namespace MiraLor.Settings
{
    internal class ITrialAvailabilitiesSettingsImpl : InterfaceProxyBase, ITrialAvailabilitiesSettings
    {
        #region Constructors

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MaintainabilityRules", "CA1502:AvoidExcessiveComplexity", Justification = "No need to check for maintainability in generated files.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Cyclomatic complexity for generated code")]
        public ITrialAvailabilitiesSettingsImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        { }

        #endregion

        public string Id
        {
            // This is a reference cast, so a null Id passes through.
            get { return (string)this.InvokePropertyGetter("Id", typeof(ITrialAvailabilitiesSettings)); }
            set { this.InvokePropertySetter("Id", value, typeof(ITrialAvailabilitiesSettings)); }
        }
        public DateTime LastRefreshUtc
        {
            // Unboxing to DateTime throws on null. The value is returned as stored, with no
            // conversion to UTC in this class.
            get { return (DateTime)this.InvokePropertyGetter("LastRefreshUtc", typeof(ITrialAvailabilitiesSettings)); }
            set { this.InvokePropertySetter("LastRefreshUtc", value, typeof(ITrialAvailabilitiesSettings)); }
        }
        /// <summary>
        /// The property is get-only, so entries are added or removed through the returned
        /// collection. Its element type is another settings interface rather than a plain value.
        /// </summary>
        public QuareFen.Configuration.IItemCollection<IInAppTrialAvailabilitySettings> InAppsTrialAvailabilities
        {
            get { return (QuareFen.Configuration.IItemCollection<IInAppTrialAvailabilitySettings>)this.InvokePropertyGetter("InAppsTrialAvailabilities", typeof(ITrialAvailabilitiesSettings)); }
        }

        #region IPropertyInfoProvider implementation

        static List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            // The list is filled once on the first call. Its third entry records the full generic
            // collection type, matching the cast in the getter above.
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("Id", typeof(string), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("LastRefreshUtc", typeof(DateTime), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("InAppsTrialAvailabilities", typeof(QuareFen.Configuration.IItemCollection<IInAppTrialAvailabilitySettings>), null, null));
            }
            return propertyInfos;
        }
        #endregion
    }
}
