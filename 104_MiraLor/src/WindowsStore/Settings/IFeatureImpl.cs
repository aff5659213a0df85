/*
 * Exposes a feature's Name and IsSupported settings through a proxy. Each getter and setter passes
 * the property name and the IFeature type to the base class's interceptor-backed invoke methods,
 * so the values are kept wherever that interceptor keeps them. A static, lazily built list
 * describes both properties as string entries for callers that need the property schema.
 */
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using PropertyInfo = QuareFen.Configuration.Core.Box.PropertyInfo;

namespace MiraLor.WindowsStore.Settings
{
    class IFeatureImpl : InterfaceProxyBase, IFeature
    {
        static List<PropertyInfo> propertyInfos;

        public IFeatureImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        { }

        #region IFeature Members

        public string Name
        {
            get { return (string)InvokePropertyGetter("Name", typeof(IFeature)); }
            set { InvokePropertySetter("Name", value, typeof(IFeature)); }
        }

        public string IsSupported
        {
            get { return (string)InvokePropertyGetter("IsSupported", typeof(IFeature)); }
            set { InvokePropertySetter("IsSupported", value, typeof(IFeature)); }
        }

        #endregion

        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            // The list is built on the first call, and later calls return that same list instance.
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(new PropertyInfo("Name", typeof(string), null, null));
                propertyInfos.Add(new PropertyInfo("IsSupported", typeof(string), null, null));
            }

            return propertyInfos;
        }
    }
}
