/*
 * Exposes one setting, the first start time with a trial included, through ITrialDialogSettings.
 * Get and set are forwarded by name to InterfaceProxyBase. GetPropertyInfo returns a one-entry,
 * lazily cached description of it.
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
    internal class ITrialDialogSettingsImpl : InterfaceProxyBase, ITrialDialogSettings
    {
        #region Constructors

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MaintainabilityRules", "CA1502:AvoidExcessiveComplexity", Justification = "No need to check for maintainability in generated files.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Cyclomatic complexity for generated code")]
        public ITrialDialogSettingsImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        { }

        #endregion

        public DateTime FirstStartWithTrialIncludedUtc
        {
            // The result is unboxed to DateTime, so a null from the base getter throws. No time
            // zone conversion happens here.
            get { return (DateTime)this.InvokePropertyGetter("FirstStartWithTrialIncludedUtc", typeof(ITrialDialogSettings)); }
            set { this.InvokePropertySetter("FirstStartWithTrialIncludedUtc", value, typeof(ITrialDialogSettings)); }
        }

        #region IPropertyInfoProvider implementation

        static List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            // The list is built on the first call, and the same list is returned on every later
            // call.
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("FirstStartWithTrialIncludedUtc", typeof(DateTime), null, null));
            }
            return propertyInfos;
        }
        #endregion
    }
}
