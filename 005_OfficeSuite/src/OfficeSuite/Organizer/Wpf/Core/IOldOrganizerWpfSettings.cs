/*
 * Defines settings for the WPF organizer as an interface and backs it with proxy classes that
 * store no values themselves. Each property of IOldOrganizerWpfSettingsImpl and
 * IGridViewColumnDefinitionImpl passes its name and declaring interface to InvokePropertyGetter or
 * InvokePropertySetter of InterfaceProxyBase, which holds the interceptor given at construction,
 * and casts the result. A static GetPropertyInfo on each class lists its property names and types,
 * built on the first call and reused afterwards.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using OfficeSuite.Organizer.Configuration;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.Core
{
    /// <summary>
    /// Adds a get-only column collection to IOrganizerSettings, plus an int and a bool that can be
    /// read and written.
    /// </summary>
    public interface IOldOrganizerWpfSettings : IOrganizerSettings
    {
        IItemCollection<IGridViewColumnDefinition> CalendarGridViewColumns { get; }

        int TranslatedSymbolsPerUser { get; set; }

        bool MaxTranslatedSymbolsPerUserReachedAnalyticsSent { get; set; }
    }

    /// <summary>
    /// Routes its own three properties and the four inherited from IOrganizerSettings through the
    /// base class, so every read depends on the interceptor passed to the constructor.
    /// </summary>
    internal class IOldOrganizerWpfSettingsImpl : InterfaceProxyBase, IOldOrganizerWpfSettings
    {
        private static List<PropertyInfo> propertyInfos;

        public IOldOrganizerWpfSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        public IItemCollection<IGridViewColumnDefinition> CalendarGridViewColumns => (IItemCollection<IGridViewColumnDefinition>)InvokePropertyGetter("CalendarGridViewColumns", typeof(IOldOrganizerWpfSettings));

        /// <summary>
        /// The getter unboxes with (int), so the interceptor must return a boxed int; null throws
        /// NullReferenceException and any other type throws InvalidCastException.
        /// </summary>
        public int TranslatedSymbolsPerUser { get => (int)InvokePropertyGetter("TranslatedSymbolsPerUser", typeof(IOldOrganizerWpfSettings)); set => InvokePropertySetter("TranslatedSymbolsPerUser", value, typeof(IOldOrganizerWpfSettings)); }

        public bool MaxTranslatedSymbolsPerUserReachedAnalyticsSent { get => (bool)InvokePropertyGetter("MaxTranslatedSymbolsPerUserReachedAnalyticsSent", typeof(IOldOrganizerWpfSettings)); set => InvokePropertySetter("MaxTranslatedSymbolsPerUserReachedAnalyticsSent", value, typeof(IOldOrganizerWpfSettings)); }

        /// <summary>
        /// Inherited members pass typeof(IOrganizerSettings), the interface that declares them,
        /// rather than IOldOrganizerWpfSettings.
        /// </summary>
        public IOldGeneralSettings GeneralSettings => (IOldGeneralSettings)InvokePropertyGetter("GeneralSettings", typeof(IOrganizerSettings));

        public IOldCalendarSettings CalendarSettings => (IOldCalendarSettings)InvokePropertyGetter("CalendarSettings", typeof(IOrganizerSettings));

        public IOldMailSettings MailSettings => (IOldMailSettings)InvokePropertyGetter("MailSettings", typeof(IOrganizerSettings));

        public IOldEmojiSettings EmojiSettings => (IOldEmojiSettings)InvokePropertyGetter("EmojiSettings", typeof(IOrganizerSettings));

        /// <summary>
        /// Returns seven entries, the three own properties plus the four inherited ones, with name
        /// strings matching those passed to InvokePropertyGetter, so adding or renaming a property
        /// means updating both places.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            // Filled once; later calls return the same list instance.
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo> {
                    new PropertyInfo("CalendarGridViewColumns", typeof(IItemCollection<IGridViewColumnDefinition>), null, null),
                    new PropertyInfo("TranslatedSymbolsPerUser", typeof(int), null, null),
                    new PropertyInfo("MaxTranslatedSymbolsPerUserReachedAnalyticsSent", typeof(bool), null, null),
                    new PropertyInfo("GeneralSettings", typeof(IOldGeneralSettings), null, null),
                    new PropertyInfo("CalendarSettings", typeof(IOldCalendarSettings), null, null),
                    new PropertyInfo("MailSettings", typeof(IOldMailSettings), null, null),
                    new PropertyInfo("EmojiSettings", typeof(IOldEmojiSettings), null, null)
                };
            }

            return propertyInfos;
        }
    }

    /// <summary>
    /// Proxies one grid column: Width unboxes as double, while the string cast on Name lets null
    /// through.
    /// </summary>
    internal class IGridViewColumnDefinitionImpl : InterfaceProxyBase, IGridViewColumnDefinition
    {
        private static List<PropertyInfo> propertyInfos;

        public IGridViewColumnDefinitionImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        public int Index { get => (int)InvokePropertyGetter("Index", typeof(IGridViewColumnDefinition)); set => InvokePropertySetter("Index", value, typeof(IGridViewColumnDefinition)); }

        public double Width { get => (double)InvokePropertyGetter("Width", typeof(IGridViewColumnDefinition)); set => InvokePropertySetter("Width", value, typeof(IGridViewColumnDefinition)); }

        public string Name { get => (string)InvokePropertyGetter("Name", typeof(IGridViewColumnDefinition)); set => InvokePropertySetter("Name", value, typeof(IGridViewColumnDefinition)); }

        /// <summary>
        /// Lists the three column properties in the same form as the settings list.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo> {
                    new PropertyInfo("Index", typeof(int), null, null),
                    new PropertyInfo("Width", typeof(double), null, null),
                    new PropertyInfo("Name", typeof(string), null, null)
                };
            }

            return propertyInfos;
        }
    }
}
