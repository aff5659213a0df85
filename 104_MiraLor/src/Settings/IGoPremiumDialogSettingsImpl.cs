/*
 * Exposes two dialog settings, a last display time and a view count, through
 * IGoPremiumDialogSettings. Each accessor forwards by name to InterfaceProxyBase. GetPropertyInfo
 * returns a cached name-and-type list for both, and no PropertyChanged event is exposed.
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
    internal class IGoPremiumDialogSettingsImpl : InterfaceProxyBase, IGoPremiumDialogSettings
    {
        #region Constructors

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MaintainabilityRules", "CA1502:AvoidExcessiveComplexity", Justification = "No need to check for maintainability in generated files.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Cyclomatic complexity for generated code")]
        public IGoPremiumDialogSettingsImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        { }

        #endregion

        public DateTime LastTimeDisplay
        {
            // DateTime is a value type, so the getter's result is unboxed and a null throws.
            get { return (DateTime)this.InvokePropertyGetter("LastTimeDisplay", typeof(IGoPremiumDialogSettings)); }
            set { this.InvokePropertySetter("LastTimeDisplay", value, typeof(IGoPremiumDialogSettings)); }
        }
        public int CountOfViews
        {
            // The count is unboxed as an int, so a null or a boxed long fails here. Nothing stops
            // the setter from forwarding a negative count.
            get { return (int)this.InvokePropertyGetter("CountOfViews", typeof(IGoPremiumDialogSettings)); }
            set { this.InvokePropertySetter("CountOfViews", value, typeof(IGoPremiumDialogSettings)); }
        }

        #region IPropertyInfoProvider implementation

        static List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            // The list is filled on the first call and reused, with entries in the order the
            // properties are declared.
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("LastTimeDisplay", typeof(DateTime), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("CountOfViews", typeof(int), null, null));
            }
            return propertyInfos;
        }
        #endregion
    }
}
