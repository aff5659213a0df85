/*
 * Reads the HwndSource held in WPF's internal generic SecurityCriticalDataClass through
 * reflection. The static constructor builds the closed generic type once and caches its non-public
 * Value property. Each instance wraps an object of that type supplied by the caller.
 */
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace QuareFen.Wpf.Controls.Popups.Wrappers
{
    internal class HwndSourceSecurityCriticalDataClassWrapper
    {
        private static readonly PropertyInfo ValuePropertyInfo;

        static HwndSourceSecurityCriticalDataClassWrapper()
        {
            // The internal open generic is looked up by name in WPF's assembly.
            Type securityCriticalDataType = typeof(CollectionChangedEventManager).Assembly.GetType("MS.Internal.SecurityCriticalDataClass`1");
            Type hwndSourceType = typeof(HwndSource);
            Type hwndSourceCriticalDataClassType = securityCriticalDataType.MakeGenericType(hwndSourceType);


            ValuePropertyInfo = hwndSourceCriticalDataClassType.GetProperty("Value", BindingFlags.NonPublic | BindingFlags.Instance);
        }

        private readonly object instance;

        public HwndSourceSecurityCriticalDataClassWrapper(object instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// GetValue fails if the wrapped object is not of that type, and the `as` cast yields null
        /// for a non-HwndSource value.
        /// </summary>
        public HwndSource Value => ValuePropertyInfo.GetValue(instance) as HwndSource;
    }
}
