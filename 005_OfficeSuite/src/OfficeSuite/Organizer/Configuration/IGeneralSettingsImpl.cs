/*
 * Implements the general settings interface as a proxy with four properties (three bool, one int)
 * plus the PropertyChanged event. All of them forward by name to InterfaceProxyBase along with the
 * interface that declares them. GetPropertyInfo lazily builds a static metadata list in
 * declaration order, where two entries carry a DefaultValueAttribute and two pass null.
 */
namespace OfficeSuite.Organizer.Configuration
{
    using System.ComponentModel;
    using QuareFen.Configuration;
    using QuareFen.Configuration.Core;
    using QuareFen.Configuration.Core.Box;
    using System.Collections.Generic;

    internal class IGeneralSettingsImpl : InterfaceProxyBase, IGeneralSettings, INotifyPropertyChanged
    {
        private static List<PropertyInfo> propertyInfos;

        public IGeneralSettingsImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        {
        }

        /// <summary>
        /// Subscriptions are tagged with INotifyPropertyChanged, the interface that declares the
        /// event, and the class keeps no delegate field of its own.
        /// </summary>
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

        public bool PerformIsDefaultMailClientCheckOnStartup
        {
            get
            {
                // Unboxes the base's result, so the stored value must be a boxed bool; a null or
                // another boxed type would throw here.
                return (bool)InvokePropertyGetter("PerformIsDefaultMailClientCheckOnStartup", typeof(IGeneralSettings));
            }

            set
            {
                InvokePropertySetter("PerformIsDefaultMailClientCheckOnStartup", value, typeof(IGeneralSettings));
            }
        }

        public bool ShowThreads
        {
            get
            {
                return (bool)InvokePropertyGetter("ShowThreads", typeof(IGeneralSettings));
            }

            set
            {
                InvokePropertySetter("ShowThreads", value, typeof(IGeneralSettings));
            }
        }

        public bool PromptForConfirmPermanentDeleteOfMessage
        {
            get
            {
                return (bool)InvokePropertyGetter("PromptForConfirmPermanentDeleteOfMessage", typeof(IGeneralSettings));
            }

            set
            {
                InvokePropertySetter("PromptForConfirmPermanentDeleteOfMessage", value, typeof(IGeneralSettings));
            }
        }

        public int MailLayoutOptions
        {
            get
            {
                // Typed int in both this cast and the metadata entry; changing one without the
                // other makes this unbox fail.
                return (int)InvokePropertyGetter("MailLayoutOptions", typeof(IGeneralSettings));
            }

            set
            {
                InvokePropertySetter("MailLayoutOptions", value, typeof(IGeneralSettings));
            }
        }

        /// <summary>
        /// Built on the first call, then the cached list is returned on every later call.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(new PropertyInfo("PerformIsDefaultMailClientCheckOnStartup", typeof(bool), null, new System.ComponentModel.DefaultValueAttribute(true)));
                // ShowThreads gets null instead of a DefaultValueAttribute, unlike its two bool
                // neighbours defaulted to true, so this class supplies no default for it.
                propertyInfos.Add(new PropertyInfo("ShowThreads", typeof(bool), null, null));
                propertyInfos.Add(new PropertyInfo("PromptForConfirmPermanentDeleteOfMessage", typeof(bool), null, new System.ComponentModel.DefaultValueAttribute(true)));
                // MailLayoutOptions likewise passes no default attribute.
                propertyInfos.Add(new PropertyInfo("MailLayoutOptions", typeof(int), null, null));
            }

            return propertyInfos;
        }
    }
}
