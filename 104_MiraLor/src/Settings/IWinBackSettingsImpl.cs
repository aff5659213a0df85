/*
 * Exposes five settings through IWinBackSettings: int values for display day and display count per
 * day, a long expiration time, a rule flag and a reference-typed IPeriod. Every accessor forwards
 * by name and interface type to InterfaceProxyBase. GetPropertyInfo returns a cached list of all
 * five in declaration order.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using MiraLor.Settings.Contracts;
using System.Collections.Generic;
using PropertyInfo = QuareFen.Configuration.Core.Box.PropertyInfo;

namespace MiraLor.Settings
{
    internal class IWinBackSettingsImpl : InterfaceProxyBase, IWinBackSettings
    {
        #region Constructors

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MaintainabilityRules", "CA1502:AvoidExcessiveComplexity", Justification = "No need to check for maintainability in generated files.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Cyclomatic complexity for generated code")]
        public IWinBackSettingsImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        { }

        #endregion

        public int DisplayDay
        {
            // Unboxing to int throws on null. Nothing here bounds the values, so negative days or
            // counts are forwarded unchanged.
            get { return (int)this.InvokePropertyGetter("DisplayDay", typeof(IWinBackSettings)); }
            set { this.InvokePropertySetter("DisplayDay", value, typeof(IWinBackSettings)); }
        }
        public int DisplayCountPerDay
        {
            get { return (int)this.InvokePropertyGetter("DisplayCountPerDay", typeof(IWinBackSettings)); }
            set { this.InvokePropertySetter("DisplayCountPerDay", value, typeof(IWinBackSettings)); }
        }
        public long ExpirationTime
        {
            // The getter unboxes to long, so the stored object must be a boxed long. A boxed int
            // such as 60 raises InvalidCastException instead of widening to 60L. This class does
            // not fix the unit of the number.
            get { return (long)this.InvokePropertyGetter("ExpirationTime", typeof(IWinBackSettings)); }
            set { this.InvokePropertySetter("ExpirationTime", value, typeof(IWinBackSettings)); }
        }
        public bool ShouldApplyRules
        {
            // Unboxing to bool throws if the getter returns null.
            get { return (bool)this.InvokePropertyGetter("ShouldApplyRules", typeof(IWinBackSettings)); }
            set { this.InvokePropertySetter("ShouldApplyRules", value, typeof(IWinBackSettings)); }
        }
        public IPeriod Period
        {
            // This is a reference cast, so a missing period comes back as null instead of
            // throwing.
            get { return (IPeriod)this.InvokePropertyGetter("Period", typeof(IWinBackSettings)); }
            set { this.InvokePropertySetter("Period", value, typeof(IWinBackSettings)); }
        }

        #region IPropertyInfoProvider implementation

        static List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            // The list is built on the first call and cached. Its types mirror the casts above:
            // long for ExpirationTime and IPeriod for Period.
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("DisplayDay", typeof(int), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("DisplayCountPerDay", typeof(int), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("ExpirationTime", typeof(long), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("ShouldApplyRules", typeof(bool), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("Period", typeof(IPeriod), null, null));
            }
            return propertyInfos;
        }
        #endregion
    }
}
