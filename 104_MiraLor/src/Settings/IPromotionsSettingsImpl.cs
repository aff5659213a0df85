/*
 * Exposes a single setting, the last promotion download time, through IPromotionsSettings. Get and
 * set are forwarded by name to InterfaceProxyBase. GetPropertyInfo returns a one-entry list built
 * on first use and cached.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using MiraLor.Settings.Contracts;
using System;
using System.Collections.Generic;
using PropertyInfo = QuareFen.Configuration.Core.Box.PropertyInfo;

namespace MiraLor.Settings
{
    internal class IPromotionsSettingsImpl : InterfaceProxyBase, IPromotionsSettings
    {
        #region Constructors

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MaintainabilityRules", "CA1502:AvoidExcessiveComplexity", Justification = "No need to check for maintainability in generated files.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Cyclomatic complexity for generated code")]
        public IPromotionsSettingsImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        { }

        #endregion

        public DateTime LastPromotionDownloadTime
        {
            // Any read that gets null from the base getter throws here, because the cast unboxes
            // to DateTime.
            get { return (DateTime)this.InvokePropertyGetter("LastPromotionDownloadTime", typeof(IPromotionsSettings)); }
            set { this.InvokePropertySetter("LastPromotionDownloadTime", value, typeof(IPromotionsSettings)); }
        }

        #region IPropertyInfoProvider implementation

        static List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            // The static field stays null until the first call, after which the same single-entry
            // list is returned.
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("LastPromotionDownloadTime", typeof(DateTime), null, null));
            }
            return propertyInfos;
        }
        #endregion
    }
}
