/*
 * Exposes author settings, a nullable author choice and a custom name, through IAuthorSettings.
 * Each property read, write and PropertyChanged subscription is forwarded to InterfaceProxyBase by
 * name. A static, lazily filled list describes the two properties by name and type for
 * GetPropertyInfo callers.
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
    internal class IAuthorSettingsImpl : InterfaceProxyBase, IAuthorSettings
    {
        #region Constructors

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MaintainabilityRules", "CA1502:AvoidExcessiveComplexity", Justification = "No need to check for maintainability in generated files.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Cyclomatic complexity for generated code")]
        public IAuthorSettingsImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        { }

        #endregion


        #region INotifyPropertyChanged Interface

        /// <summary>
        /// Subscriptions are forwarded rather than stored here. INotifyPropertyChanged, not
        /// IAuthorSettings, is passed because that interface declares the event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.InvokeEventAdd("PropertyChanged", value, typeof(INotifyPropertyChanged)); }
            remove { this.InvokeEventRemove("PropertyChanged", value, typeof(INotifyPropertyChanged)); }
        }
        #endregion

        public MiraLor.Settings.Contracts.AuthorType? DefaultAuthor
        {
            // The cast targets AuthorType?, so a null from the getter yields a null DefaultAuthor
            // instead of throwing. The registered type below is also the nullable form, so
            // metadata and accessor agree.
            get { return (MiraLor.Settings.Contracts.AuthorType?)this.InvokePropertyGetter("DefaultAuthor", typeof(IAuthorSettings)); }
            set { this.InvokePropertySetter("DefaultAuthor", value, typeof(IAuthorSettings)); }
        }
        public string CustomAuthorName
        {
            // A string cast is a reference cast, so null passes through unchanged.
            get { return (string)this.InvokePropertyGetter("CustomAuthorName", typeof(IAuthorSettings)); }
            set { this.InvokePropertySetter("CustomAuthorName", value, typeof(IAuthorSettings)); }
        }

        #region IPropertyInfoProvider implementation

        static List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            // The list is built once on the first call and cached in the static field. Its names
            // must stay identical to the strings the accessors pass.
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("DefaultAuthor", typeof(MiraLor.Settings.Contracts.AuthorType?), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("CustomAuthorName", typeof(string), null, null));
            }
            return propertyInfos;
        }
        #endregion
    }
}
