/*
 * Exposes sign-in information through ISingleSignInfo: an account identifier, a token string and a
 * login kind enum. Reads, writes and PropertyChanged subscriptions all forward by name to
 * InterfaceProxyBase, so this class stores none of the values itself. GetPropertyInfo returns a
 * lazily cached list of the three properties with their types.
 */
using System.Collections.Generic;
using System.ComponentModel;
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using MiraLor.Settings.Contracts;
using PropertyInfo = QuareFen.Configuration.Core.Box.PropertyInfo;

namespace MiraLor.SingleSign
{
    internal class ISingleSignInfoImpl : InterfaceProxyBase, ISingleSignInfo
    {
        #region Constructors

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MaintainabilityRules", "CA1502:AvoidExcessiveComplexity", Justification = "No need to check for maintainability in generated files.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Cyclomatic complexity for generated code")]
        public ISingleSignInfoImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        { }

        #endregion


        #region INotifyPropertyChanged Interface

        /// <summary>
        /// The declaring type passed is INotifyPropertyChanged because the event comes from that
        /// interface, not from ISingleSignInfo.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.InvokeEventAdd("PropertyChanged", value, typeof(INotifyPropertyChanged)); }
            remove { this.InvokeEventRemove("PropertyChanged", value, typeof(INotifyPropertyChanged)); }
        }
        #endregion

        public string AccountId
        {
            // String casts are reference casts, so a null AccountId is returned as null.
            get { return (string)this.InvokePropertyGetter("AccountId", typeof(ISingleSignInfo)); }
            set { this.InvokePropertySetter("AccountId", value, typeof(ISingleSignInfo)); }
        }
        public string Token
        {
            // The token is handled like any other string property: this class neither checks nor
            // transforms it before forwarding.
            get { return (string)this.InvokePropertyGetter("Token", typeof(ISingleSignInfo)); }
            set { this.InvokePropertySetter("Token", value, typeof(ISingleSignInfo)); }
        }
        public OfficeSuite.BrivoVia.Data.LoginKind LoginType
        {
            // The property is not nullable, so unboxing to LoginKind throws if the getter returns
            // null.
            get { return (OfficeSuite.BrivoVia.Data.LoginKind)this.InvokePropertyGetter("LoginType", typeof(ISingleSignInfo)); }
            set { this.InvokePropertySetter("LoginType", value, typeof(ISingleSignInfo)); }
        }

        #region IPropertyInfoProvider implementation

        static List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            // The list is built on the first call and cached in the static field. Entry names must
            // match the accessor strings exactly.
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("AccountId", typeof(string), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("Token", typeof(string), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("LoginType", typeof(OfficeSuite.BrivoVia.Data.LoginKind), null, null));
            }
            return propertyInfos;
        }
        #endregion
    }
}
