/*
 * Translation settings proxy: a default target language id, a remaining word allowance and a flag
 * for whether that allowance has been set up. All three are passed by name to InterfaceProxyBase
 * under ITranslationSettings, and the static GetPropertyInfo lists them with their types.
 */
using System;
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;


namespace MiraLor.Settings
{
    internal class ITranslationSettingsImpl : InterfaceProxyBase, ITranslationSettings
    {
        public ITranslationSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        #region ITranslationSettings
        public String DefaultDestinationLanguageId
        {
            get
            {
                // A reference cast, so a null from the base is returned as null instead of
                // throwing.
                return (String)InvokePropertyGetter("DefaultDestinationLanguageId", typeof(ITranslationSettings));
            }
            set
            {
                InvokePropertySetter("DefaultDestinationLanguageId", value, typeof(ITranslationSettings));
            }
        }
        public Int32 RemainingTranslateWords
        {
            get
            {
                // A plain Int32; nothing here stops it going negative or checks it against the
                // flag below.
                return (Int32)InvokePropertyGetter("RemainingTranslateWords", typeof(ITranslationSettings));
            }
            set
            {
                InvokePropertySetter("RemainingTranslateWords", value, typeof(ITranslationSettings));
            }
        }
        public Boolean IsTranslationLimitInitialized
        {
            get
            {
                // Unboxing cast, so the base must return a boxed bool.
                return (Boolean)InvokePropertyGetter("IsTranslationLimitInitialized", typeof(ITranslationSettings));
            }
            set
            {
                InvokePropertySetter("IsTranslationLimitInitialized", value, typeof(ITranslationSettings));
            }
        }
        #endregion


        #region static Get Info


        /// <summary>
        /// Null until the first GetPropertyInfo call, then reused.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                
                // Name strings and types must match the accessors exactly.
                propertyInfos.Add(new PropertyInfo("DefaultDestinationLanguageId", typeof(string), null, null));
                propertyInfos.Add(new PropertyInfo("RemainingTranslateWords", typeof(int), null, null));
                propertyInfos.Add(new PropertyInfo("IsTranslationLimitInitialized", typeof(bool), null, null));
            }

            return propertyInfos;
        }
        #endregion
    }
}
