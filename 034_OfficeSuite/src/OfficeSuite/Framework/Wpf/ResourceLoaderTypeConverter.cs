/*
 * Type converter that does no real conversion. It accepts only objects that already implement
 * IResourceLoader and passes them through.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace OfficeSuite.Framework.Wpf
{
    public class ResourceLoaderTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return typeof(IResourceLoader).IsAssignableFrom(sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Any other value yields null instead of an exception.
            return value as IResourceLoader;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return typeof(IResourceLoader).IsAssignableFrom(destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Ignores destinationType and returns the value as an IResourceLoader, or null.
            return value as IResourceLoader;
        }
    }
}
