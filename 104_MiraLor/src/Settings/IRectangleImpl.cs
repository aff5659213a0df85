/*
 * Exposes a rectangle of four double coordinates, Top, Left, Width and Height, through IRectangle,
 * which is also the type of WindowStartPosition in IAppSettingImpl. Each accessor forwards by name
 * to InterfaceProxyBase. GetPropertyInfo lists the four coordinates in declaration order.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Configuration.Core.Box;
using MiraLor.Settings.Contracts;
using PropertyInfo = QuareFen.Configuration.Core.Box.PropertyInfo;
using System.Collections.Generic;

namespace MiraLor.Settings
{
    internal class IRectangleImpl : InterfaceProxyBase, IRectangle
    {
        #region Constructors

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MaintainabilityRules", "CA1502:AvoidExcessiveComplexity", Justification = "No need to check for maintainability in generated files.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Cyclomatic complexity for generated code")]
        public IRectangleImpl(InterfaceInterceptor interfaceInterceptor)
            : base(interfaceInterceptor)
        { }

        #endregion

        public double Top
        {
            // Each coordinate is unboxed as a double. A boxed int such as 10 raises
            // InvalidCastException rather than converting to 10.0, so the stored object has to be
            // a double.
            get { return (double)this.InvokePropertyGetter("Top", typeof(IRectangle)); }
            set { this.InvokePropertySetter("Top", value, typeof(IRectangle)); }
        }
        public double Left
        {
            get { return (double)this.InvokePropertyGetter("Left", typeof(IRectangle)); }
            set { this.InvokePropertySetter("Left", value, typeof(IRectangle)); }
        }
        /// <summary>
        /// Nothing here checks the sign or size of Width or Height. Whatever the setter receives,
        /// including a negative value or NaN, is forwarded.
        /// </summary>
        public double Width
        {
            get { return (double)this.InvokePropertyGetter("Width", typeof(IRectangle)); }
            set { this.InvokePropertySetter("Width", value, typeof(IRectangle)); }
        }
        public double Height
        {
            get { return (double)this.InvokePropertyGetter("Height", typeof(IRectangle)); }
            set { this.InvokePropertySetter("Height", value, typeof(IRectangle)); }
        }

        #region IPropertyInfoProvider implementation

        static List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        public static IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo()
        {
            // The list is built on the first call and cached. Its four names match the strings the
            // accessors use.
            if (propertyInfos == null)
            {
                propertyInfos = new List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("Top", typeof(double), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("Left", typeof(double), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("Width", typeof(double), null, null));
                propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("Height", typeof(double), null, null));
            }
            return propertyInfos;
        }
        #endregion
    }
}
