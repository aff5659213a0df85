/*
 * Unwraps WPF's internal SecurityCriticalDataForSet<PopupRoot> holder by reflection. The static
 * constructor closes the generic holder type, found in the assembly of
 * CollectionChangedEventManager, over PopupRoot, found by name in Popup's assembly, and caches its
 * non-public Value property for every instance.
 */
using System.Collections.Specialized;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GalreRex.Framework.Wpf.Controls.Popups.Wrappers
{
    #region -https://source.dot.net/#PresentationFramework/MS/Internal/SecurityCriticalDataForSet.cs-

    internal class PopupRootSecurityCriticalDataForSetWrapper
    {
        private static readonly System.Reflection.PropertyInfo valuePropertyInfo;
        private readonly object instance;
        static PopupRootSecurityCriticalDataForSetWrapper()
        {
            var securityCriticalDataClassType = typeof(CollectionChangedEventManager).Assembly.GetType("MS.Internal.SecurityCriticalDataForSet`1");
            var popupRootType = typeof(Popup).Assembly.GetType("System.Windows.Controls.Primitives.PopupRoot");
            var securityCriticalDataClassOfPopupRootType = securityCriticalDataClassType.MakeGenericType(popupRootType);
            valuePropertyInfo = securityCriticalDataClassOfPopupRootType.GetProperty("Value", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        }

        public PopupRootSecurityCriticalDataForSetWrapper(object instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// Each read builds a new PopupRootWrapper around the current value, so nothing is cached
        /// and a null value gives a wrapper around null.
        /// </summary>
        public PopupRootWrapper Value => new PopupRootWrapper(valuePropertyInfo.GetValue(instance));
    }

    #endregion -https://source.dot.net/#PresentationFramework/MS/Internal/SecurityCriticalDataForSet.cs-
}
