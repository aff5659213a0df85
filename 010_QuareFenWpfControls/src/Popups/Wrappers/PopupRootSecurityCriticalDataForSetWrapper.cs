/*
 * Reads the internal PopupRoot held in WPF's internal generic SecurityCriticalDataForSet through
 * reflection and returns it as a PopupRootWrapper. The static constructor builds the closed
 * generic type once and caches its non-public Value property for all instances.
 */
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace QuareFen.Wpf.Controls.Popups.Wrappers
{
    internal class PopupRootSecurityCriticalDataForSetWrapper
    {
        private static readonly PropertyInfo ValuePropertyInfo;

        static PopupRootSecurityCriticalDataForSetWrapper()
        {
            Type securityCriticalDataForSetType = typeof(CollectionChangedEventManager).Assembly.GetType("MS.Internal.SecurityCriticalDataForSet`1");
            // PopupRoot is internal, so it is resolved by name from Popup's assembly.
            Type popupRootType = typeof(Popup).Assembly.GetType("System.Windows.Controls.Primitives.PopupRoot");
            Type popupRootSecurityCriticalDataForSetType = securityCriticalDataForSetType.MakeGenericType(popupRootType);

            ValuePropertyInfo = popupRootSecurityCriticalDataForSetType.GetProperty("Value", BindingFlags.NonPublic | BindingFlags.Instance);
        }

        private readonly object instance;

        public PopupRootSecurityCriticalDataForSetWrapper(object instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// Each read creates a new PopupRootWrapper around the current value.
        /// </summary>
        public PopupRootWrapper Value => new PopupRootWrapper(ValuePropertyInfo.GetValue(instance));
    }
}
