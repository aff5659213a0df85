/*
 * Unwraps WPF's internal SecurityCriticalDataClass<HwndSource> by reflection: the static
 * constructor closes that generic type over HwndSource and caches its non-public Value property
 * once, and each instance reads the HwndSource out of the single holder object it was given.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace GalreRex.Framework.Wpf.Controls.Popups.Wrappers
{
    #region -https://source.dot.net/#PresentationFramework/MS/Internal/SecurityCriticalDataClass.cs-

    internal class HwndSourceSecurityCriticalDataClassWrapper
    {
        private readonly object instance;

        public HwndSourceSecurityCriticalDataClassWrapper(object instance)
        {
            this.instance = instance;
        }

        private static readonly System.Reflection.PropertyInfo valuePropertyInfo;

        static HwndSourceSecurityCriticalDataClassWrapper()
        {
            // The generic type is looked up by name in the assembly defining
            // CollectionChangedEventManager; if the name is not found, GetType returns null and
            // the type initializer fails.
            Type securityCriticalDataClassType = typeof(CollectionChangedEventManager).Assembly.GetType("MS.Internal.SecurityCriticalDataClass`1");
            Type hwndSourceType = typeof(HwndSource);
            Type securityCriticalDataClassOfHwndSourceType = securityCriticalDataClassType.MakeGenericType(hwndSourceType);
            valuePropertyInfo = securityCriticalDataClassOfHwndSourceType.GetProperty("Value", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        }

        public HwndSource Value => valuePropertyInfo.GetValue(instance) as HwndSource;
    }

    #endregion -https://source.dot.net/#PresentationFramework/MS/Internal/SecurityCriticalDataClass.cs-
}
