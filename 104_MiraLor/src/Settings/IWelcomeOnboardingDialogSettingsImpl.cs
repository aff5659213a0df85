/*
 * Proxy holding one flag for the welcome onboarding dialog. It is read and written by name through
 * InterfaceProxyBase and has a static description.
 */
using System;
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;


namespace MiraLor.Settings
{
    internal class IWelcomeOnboardingDialogSettingsImpl : InterfaceProxyBase, IWelcomeOnboardingDialogSettings
    {
        public IWelcomeOnboardingDialogSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        #region IWelcomeOnboardingDialogSettings
        public Boolean IsOnboardingDisplayed
        {
            get
            {
                // The result is unboxed to Boolean, so the base must return a boxed bool; null
                // throws here.
                return (Boolean)InvokePropertyGetter("IsOnboardingDisplayed", typeof(IWelcomeOnboardingDialogSettings));
            }
            set
            {
                InvokePropertySetter("IsOnboardingDisplayed", value, typeof(IWelcomeOnboardingDialogSettings));
            }
        }
        #endregion


        #region static Get Info


        /// <summary>
        /// Built on the first GetPropertyInfo call and returned unchanged afterwards.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                
                // Must match the name and type the accessors above use.
                propertyInfos.Add(new PropertyInfo("IsOnboardingDisplayed", typeof(bool), null, null));
            }

            return propertyInfos;
        }
        #endregion
    }
}
