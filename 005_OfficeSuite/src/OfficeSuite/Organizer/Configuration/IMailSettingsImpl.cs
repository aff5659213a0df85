/*
 * Implements the mail settings interface as a proxy with one double property and the
 * PropertyChanged event, both forwarded by name to InterfaceProxyBase. GetPropertyInfo lazily
 * builds a single-entry metadata list that holds the property's default.
 */
namespace OfficeSuite.Organizer.Configuration
{
    using System.ComponentModel;
    using QuareFen.Configuration;
    using QuareFen.Configuration.Core;
    using QuareFen.Configuration.Core.Box;
    using System.Collections.Generic;

    internal class IMailSettingsImpl : InterfaceProxyBase, IMailSettings, INotifyPropertyChanged
    {
        private static List<PropertyInfo> propertyInfos;

        public IMailSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                InvokeEventAdd("PropertyChanged", value, typeof(INotifyPropertyChanged));
            }

            remove
            {
                InvokeEventRemove("PropertyChanged", value, typeof(INotifyPropertyChanged));
            }
        }

        public double WaitBeforeSetUnseenDelay
        {
            get
            {
                // The cast unboxes to double, so the value must be stored as a double. A boxed int
                // such as 3 would throw InvalidCastException here rather than convert.
                return (double)InvokePropertyGetter("WaitBeforeSetUnseenDelay", typeof(IMailSettings));
            }

            set
            {
                InvokePropertySetter("WaitBeforeSetUnseenDelay", value, typeof(IMailSettings));
            }
        }

        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                // Written as 3.0, a double literal, so the default's boxed type matches
                // typeof(double); a plain 3 would box as int.
                propertyInfos.Add(new PropertyInfo("WaitBeforeSetUnseenDelay", typeof(double), null, new System.ComponentModel.DefaultValueAttribute(3.0)));
            }

            return propertyInfos;
        }
    }
}
