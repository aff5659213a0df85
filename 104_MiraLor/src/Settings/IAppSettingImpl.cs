/*
 * Exposes two window-start settings, a position rectangle and a WindowState, through IAppSetting.
 * Every accessor forwards to InterfaceProxyBase with the property name and interface type. The
 * static GetPropertyInfo publishes a cached list of the same names and types.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using MiraLor.Settings.Contracts;
using System.Collections.Generic;
using System.Windows;
using PropertyInfo = QuareFen.Configuration.Core.Box.PropertyInfo;

namespace MiraLor.Settings
{
    internal class IAppSettingImpl : InterfaceProxyBase, IAppSetting
    {
        #region Constructors

        /// <summary>
        /// The constructor only hands the interceptor to the base class. The instance keeps no
        /// state of its own, so every read and write goes through the base invoke methods.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MaintainabilityRules", "CA1502:AvoidExcessiveComplexity", Justification = "No need to check for maintainability in generated files.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Cyclomatic complexity for generated code")]
        public IAppSettingImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        { }

        #endregion

        public Contracts.IRectangle WindowStartPosition
        {
            // This is a reference cast, so a null from the getter comes back as a null rectangle
            // rather than failing.
            get { return (Contracts.IRectangle)this.InvokePropertyGetter("WindowStartPosition", typeof(IAppSetting)); }
            set { this.InvokePropertySetter("WindowStartPosition", value, typeof(IAppSetting)); }
        }
        public WindowState WindowStartState
        {
            // The cast unboxes to the WindowState enum, so a null result throws a
            // NullReferenceException instead of yielding a default state.
            get { return (WindowState)this.InvokePropertyGetter("WindowStartState", typeof(IAppSetting)); }
            set { this.InvokePropertySetter("WindowStartState", value, typeof(IAppSetting)); }
        }

        #region IPropertyInfoProvider implementation

        static List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            // The list is built on the first call and kept in the static field, so later calls
            // return the same instance. Its names and types match the ones the accessors above
            // use.
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("WindowStartPosition", typeof(Contracts.IRectangle), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("WindowStartState", typeof(WindowState), null, null));
            }
            return propertyInfos;
        }
        #endregion
    }
}
