/*
 * Exposes one flag, whether the welcome dialog was displayed, through IWelcomeDialogSettings. Get
 * and set are forwarded by name to InterfaceProxyBase, and GetPropertyInfo returns a cached
 * single-entry description.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using MiraLor.Settings.Contracts;
using System.Collections.Generic;
using PropertyInfo = QuareFen.Configuration.Core.Box.PropertyInfo;

namespace MiraLor.Settings
{
    internal class IWelcomeDialogSettingsImpl : InterfaceProxyBase, IWelcomeDialogSettings
    {
        #region Constructors

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MaintainabilityRules", "CA1502:AvoidExcessiveComplexity", Justification = "No need to check for maintainability in generated files.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Cyclomatic complexity for generated code")]
        public IWelcomeDialogSettingsImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        { }

        #endregion

        public bool IsWelcomeDialogDisplayed
        {
            // Unboxing to bool throws if the getter returns null, so callers get an exception
            // rather than false.
            get { return (bool)this.InvokePropertyGetter("IsWelcomeDialogDisplayed", typeof(IWelcomeDialogSettings)); }
            set { this.InvokePropertySetter("IsWelcomeDialogDisplayed", value, typeof(IWelcomeDialogSettings)); }
        }

        #region IPropertyInfoProvider implementation

        static List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            // The list is created only on the first call. Its name string has to stay the same as
            // the one the accessors use.
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("IsWelcomeDialogDisplayed", typeof(bool), null, null));
            }
            return propertyInfos;
        }
        #endregion
    }
}
