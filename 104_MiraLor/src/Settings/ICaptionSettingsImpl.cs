/*
 * Exposes the caption settings as typed properties by passing each get and set, with the
 * property's name and the ICaptionSettings type, to the interceptor held by InterfaceProxyBase.
 * GetPropertyInfo describes the same two properties, so the name strings in the accessors and in
 * the list have to stay identical.
 */
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core.Box;

namespace MiraLor.Settings
{
    internal class ICaptionSettingsImpl : QuareFen.Configuration.InterfaceProxyBase, ICaptionSettings
    {
        private static System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;

        public ICaptionSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }
        public string Caption
        {
            get { return (string)InvokePropertyGetter("Caption", typeof(ICaptionSettings)); }
            set { InvokePropertySetter("Caption", value, typeof(ICaptionSettings)); }
        }
        public int NumberFormat
        {
            // The cast unboxes the interceptor's result, so it must be a boxed int; a null or any
            // other boxed type throws instead of giving zero.
            get { return (int)InvokePropertyGetter("NumberFormat", typeof(ICaptionSettings)); }
            set { InvokePropertySetter("NumberFormat", value, typeof(ICaptionSettings)); }
        }
        public static System.Collections.Generic.IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("Caption", typeof(string), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("NumberFormat", typeof(int), null, null));
            }
            return propertyInfos;
        }
    }
}
