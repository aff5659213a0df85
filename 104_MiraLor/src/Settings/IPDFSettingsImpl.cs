/*
 * Presents the PDF-related settings as typed properties: a signature count, two language lists,
 * image compression switches and levels, and text recognition. Each get and set is passed by name,
 * with the IPDFSettings type, to the interceptor held by InterfaceProxyBase. GetPropertyInfo
 * describes the same eight properties and their types, and gives the five compression and
 * recognition properties a DefaultValueAttribute. The name strings in the accessors and in the
 * list must stay identical, because they are the only link between a property and its entry.
 */
using System.Collections.Generic;
using System.ComponentModel;
using QuareFen.Configuration;
using QuareFen.Configuration.Core.Box;

namespace MiraLor.Settings
{
    internal class IPDFSettingsImpl : QuareFen.Configuration.InterfaceProxyBase, IPDFSettings
    {
        private static System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;

        public IPDFSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }
        public int SignaturesCount
        {
            // The int cast unboxes, so the interceptor must hand back a boxed int here;
            // SignaturesCount declares no default in the property list.
            get { return (int)InvokePropertyGetter("SignaturesCount", typeof(IPDFSettings)); }
            set { InvokePropertySetter("SignaturesCount", value, typeof(IPDFSettings)); }
        }
        /// <summary>
        /// The two language collections have only getters, so callers work on the collection the
        /// interceptor returns instead of assigning a new one.
        /// </summary>
        public QuareFen.Configuration.IItemCollection<string> ConvertLanguages
        {
            get { return (QuareFen.Configuration.IItemCollection<string>)InvokePropertyGetter("ConvertLanguages", typeof(IPDFSettings)); }
        }
        public QuareFen.Configuration.IItemCollection<string> OCRLanguages
        {
            get { return (QuareFen.Configuration.IItemCollection<string>)InvokePropertyGetter("OCRLanguages", typeof(IPDFSettings)); }
        }
        public bool IsCompressImagesEnabled
        {
            get { return (bool)InvokePropertyGetter("IsCompressImagesEnabled", typeof(IPDFSettings)); }
            set { InvokePropertySetter("IsCompressImagesEnabled", value, typeof(IPDFSettings)); }
        }
        public int CompressImagesPercentage
        {
            get { return (int)InvokePropertyGetter("CompressImagesPercentage", typeof(IPDFSettings)); }
            set { InvokePropertySetter("CompressImagesPercentage", value, typeof(IPDFSettings)); }
        }
        public bool IsCompressImagesDpiEnabled
        {
            get { return (bool)InvokePropertyGetter("IsCompressImagesDpiEnabled", typeof(IPDFSettings)); }
            set { InvokePropertySetter("IsCompressImagesDpiEnabled", value, typeof(IPDFSettings)); }
        }
        public int CompressImagesDpi
        {
            get { return (int)InvokePropertyGetter("CompressImagesDpi", typeof(IPDFSettings)); }
            set { InvokePropertySetter("CompressImagesDpi", value, typeof(IPDFSettings)); }
        }
        public bool ScanRecognizeText
        {
            get { return (bool)InvokePropertyGetter("ScanRecognizeText", typeof(IPDFSettings)); }
            set { InvokePropertySetter("ScanRecognizeText", value, typeof(IPDFSettings)); }
        }
        public static System.Collections.Generic.IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            // The list is filled on the first call, and the same instance is returned afterwards.
            if (propertyInfos == null)
            {
                propertyInfos = new System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                // A null fourth argument means no declared default; SignaturesCount and both
                // language collections are listed that way.
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("SignaturesCount", typeof(int), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("ConvertLanguages", typeof(QuareFen.Configuration.IItemCollection<string>), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("OCRLanguages", typeof(QuareFen.Configuration.IItemCollection<string>), null, null));
                // The declared defaults are: IsCompressImagesEnabled true,
                // CompressImagesPercentage 30, IsCompressImagesDpiEnabled false, CompressImagesDpi
                // 4 and ScanRecognizeText true.
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("IsCompressImagesEnabled", typeof(bool), null, new DefaultValueAttribute(true)));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("CompressImagesPercentage", typeof(int), null, new DefaultValueAttribute(30)));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("IsCompressImagesDpiEnabled", typeof(bool), null, new DefaultValueAttribute(false)));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("CompressImagesDpi", typeof(int), null, new DefaultValueAttribute(4)));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("ScanRecognizeText", typeof(bool), null, new DefaultValueAttribute(true)));
            }
            return propertyInfos;
        }
    }
}
