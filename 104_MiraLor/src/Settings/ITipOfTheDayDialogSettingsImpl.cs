/*
 * Tip-of-the-day dialog state: the current tip number and the time the dialog was last displayed.
 * Both are handed to InterfaceProxyBase and described by a cached static list.
 */
using System;
using System.Collections.Generic;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;


namespace MiraLor.Settings
{
    internal class ITipOfTheDayDialogSettingsImpl : InterfaceProxyBase, ITipOfTheDayDialogSettings
    {
        public ITipOfTheDayDialogSettingsImpl(InterfaceInterceptor interfaceInterceptor) : base(interfaceInterceptor)
        {
        }

        #region ITipOfTheDayDialogSettings
        public Int32 TipNumber
        {
            get
            {
                // No range check is applied here, so any int, negatives included, reaches the base
                // unchanged.
                return (Int32)InvokePropertyGetter("TipNumber", typeof(ITipOfTheDayDialogSettings));
            }
            set
            {
                InvokePropertySetter("TipNumber", value, typeof(ITipOfTheDayDialogSettings));
            }
        }
        public DateTime LastTimeDisplayed
        {
            get
            {
                // Unboxing to DateTime throws if the base returns null.
                return (DateTime)InvokePropertyGetter("LastTimeDisplayed", typeof(ITipOfTheDayDialogSettings));
            }
            set
            {
                InvokePropertySetter("LastTimeDisplayed", value, typeof(ITipOfTheDayDialogSettings));
            }
        }
        #endregion


        #region static Get Info


        /// <summary>
        /// Filled once, on the first call to GetPropertyInfo.
        /// </summary>
        private static List<PropertyInfo> propertyInfos;
        public static IEnumerable<PropertyInfo> GetPropertyInfo()
        {
            if (propertyInfos == null)
            {
                propertyInfos = new List<PropertyInfo>();
                
                // Entries mirror the two accessors by name and type.
                propertyInfos.Add(new PropertyInfo("TipNumber", typeof(int), null, null));
                propertyInfos.Add(new PropertyInfo("LastTimeDisplayed", typeof(DateTime), null, null));
            }

            return propertyInfos;
        }
        #endregion
    }
}
