/*
 * Gives typed access to two collection-valued document settings by asking the interceptor held by
 * InterfaceProxyBase for each one by name and interface type. GetPropertyInfo lists both with
 * their collection types. Neither property has a setter, so callers change the collections they
 * get back instead of replacing them through this proxy.
 */
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core.Box;

namespace MiraLor.Settings
{
    internal class IDocumentsSettingsImpl : QuareFen.Configuration.InterfaceProxyBase, IDocumentsSettings
    {
        private static System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;

        public IDocumentsSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }
        public QuareFen.Configuration.IItemCollection<ICaptionSettings> LastUsedCaptionNumberFormats
        {
            get { return (QuareFen.Configuration.IItemCollection<ICaptionSettings>)InvokePropertyGetter("LastUsedCaptionNumberFormats", typeof(IDocumentsSettings)); }
        }
        public QuareFen.Configuration.IItemCollection<string> CustomCaptionLabels
        {
            get { return (QuareFen.Configuration.IItemCollection<string>)InvokePropertyGetter("CustomCaptionLabels", typeof(IDocumentsSettings)); }
        }
        public static System.Collections.Generic.IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                // Built on the first call only, and later calls return this same list; the third
                // and fourth constructor arguments are null, so neither property declares a
                // default here.
                propertyInfos = new System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("LastUsedCaptionNumberFormats", typeof(QuareFen.Configuration.IItemCollection<ICaptionSettings>), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("CustomCaptionLabels", typeof(QuareFen.Configuration.IItemCollection<string>), null, null));
            }
            return propertyInfos;
        }
    }
}
