/*
 * Exposes dialog settings through the interceptor-backed proxy base: one read-only collection of
 * window placements, plus a static description of that property.
 */
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;


namespace MiraLor.Settings
{
    internal class IDialogSettingsImpl : InterfaceProxyBase, IDialogSettings
    {
        public IDialogSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        #region IDialogSettings
        public IItemCollection<IWindowPlacement> WindowPlacements
        {
            get
            {
                // No setter is declared, so callers cannot assign a new collection and work with
                // the returned one instead.
                return (IItemCollection<IWindowPlacement>)InvokePropertyGetter("WindowPlacements", typeof(IDialogSettings));
            }
        }
        #endregion


        #region static Get Info


        private static List<PropertyInfo> propertyInfos;
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                
                // The declared type must match the cast in the getter above.
                propertyInfos.Add(new PropertyInfo("WindowPlacements", typeof(IItemCollection<IWindowPlacement>), null, null));
            }

            return propertyInfos;
        }
        #endregion
    }
}
