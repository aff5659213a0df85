/*
 * Wraps one boolean onboarding flag: its getter and setter pass the name IsOnboardingDisplayed and
 * the interface type to the interceptor held by InterfaceProxyBase. GetPropertyInfo describes it
 * as a bool with no declared default.
 */
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core.Box;

namespace MiraLor.Settings
{
    internal class IOldWelcomeOnboardingDialogSettingsImpl : QuareFen.Configuration.InterfaceProxyBase, IOldWelcomeOnboardingDialogSettings
    {
        private static System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;

        public IOldWelcomeOnboardingDialogSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }
        public bool IsOnboardingDisplayed
        {
            // Unboxing to bool means the interceptor must return a boxed bool; a null result
            // throws instead of reading as false.
            get { return (bool)InvokePropertyGetter("IsOnboardingDisplayed", typeof(IOldWelcomeOnboardingDialogSettings)); }
            set { InvokePropertySetter("IsOnboardingDisplayed", value, typeof(IOldWelcomeOnboardingDialogSettings)); }
        }
        public static System.Collections.Generic.IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("IsOnboardingDisplayed", typeof(bool), null, null));
            }
            return propertyInfos;
        }
    }
}
