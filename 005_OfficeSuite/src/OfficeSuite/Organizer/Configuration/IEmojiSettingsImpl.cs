/*
 * Implements the emoji settings interface as a proxy whose single string property forwards reads
 * and writes by name to InterfaceProxyBase. Unlike the other settings proxies here, it has no
 * PropertyChanged event.
 */
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using System.ComponentModel;

namespace OfficeSuite.Organizer.Configuration
{
    internal class IEmojiSettingsImpl : InterfaceProxyBase, IEmojiSettings
    {
        private static List<PropertyInfo> propertyInfos;

        public IEmojiSettingsImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        {
        }

        public string RecentEmojis
        {
            get
            {
                // Casting to string is a reference conversion, so a null from the base passes
                // through instead of throwing.
                return (System.String)InvokePropertyGetter("RecentEmojis", typeof(IEmojiSettings));
            }

            set
            {
                InvokePropertySetter("RecentEmojis", value, typeof(IEmojiSettings));
            }
        }

        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                // The default is twelve emoji joined by '+' in one string; nothing in this class
                // splits it.
                propertyInfos.Add(new PropertyInfo("RecentEmojis", typeof(string), null, new DefaultValueAttribute("😀+🤣+🙂+😉+🥰+😘+😋+😐+👋+👍+🤝+👏")));
            }

            return propertyInfos;
        }
    }
}
