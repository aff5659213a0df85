/*
 * Exposes collaboration settings through ICollaborationSettings: a read-write integer port and a
 * read-only collection of file identifier strings. Accessors and PropertyChanged subscriptions are
 * forwarded by name to InterfaceProxyBase. GetPropertyInfo returns a lazily built, cached
 * description of both properties.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using MiraLor.Settings.Contracts;
using System.Collections.Generic;
using System.ComponentModel;
using PropertyInfo = QuareFen.Configuration.Core.Box.PropertyInfo;

namespace MiraLor.Settings
{
    internal class ICollaborationSettingsImpl : InterfaceProxyBase, ICollaborationSettings
    {
        #region Constructors

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MaintainabilityRules", "CA1502:AvoidExcessiveComplexity", Justification = "No need to check for maintainability in generated files.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Cyclomatic complexity for generated code")]
        public ICollaborationSettingsImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        { }

        #endregion


        #region INotifyPropertyChanged Interface

        /// <summary>
        /// INotifyPropertyChanged is passed as the declaring type because the event belongs to that
        /// interface rather than to ICollaborationSettings.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.InvokeEventAdd("PropertyChanged", value, typeof(INotifyPropertyChanged)); }
            remove { this.InvokeEventRemove("PropertyChanged", value, typeof(INotifyPropertyChanged)); }
        }
        #endregion

        public int ProxyPort
        {
            // The cast unboxes to int, so a null result throws. The boxed value must also be
            // exactly an int: a boxed long raises InvalidCastException.
            get { return (int)this.InvokePropertyGetter("ProxyPort", typeof(ICollaborationSettings)); }
            set { this.InvokePropertySetter("ProxyPort", value, typeof(ICollaborationSettings)); }
        }
        /// <summary>
        /// The property has no setter, so callers change the stored identifiers through the
        /// returned collection rather than by replacing it.
        /// </summary>
        public QuareFen.Configuration.IItemCollection<string> FileIdsWithEnabledAutoSave
        {
            get { return (QuareFen.Configuration.IItemCollection<string>)this.InvokePropertyGetter("FileIdsWithEnabledAutoSave", typeof(ICollaborationSettings)); }
        }

        #region IPropertyInfoProvider implementation

        static List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            // The first call fills the static list, and later calls return that same list, with
            // entries in declaration order.
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("ProxyPort", typeof(int), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("FileIdsWithEnabledAutoSave", typeof(QuareFen.Configuration.IItemCollection<string>), null, null));
            }
            return propertyInfos;
        }
        #endregion
    }
}
