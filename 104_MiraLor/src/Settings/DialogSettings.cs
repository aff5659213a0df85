/*
 * Backs the dialog settings tree, rooted at IOldDialogSettings, with the JSON settings base by
 * overriding three per-type hooks. One builds the proxy object for an interface, one gives the
 * TypeInfo for a type, and one returns an interface's property list. Each hook is a chain of exact
 * type comparisons, so only the listed types match and any other type, a derived one included,
 * throws InvalidOperationException. An interface added to one chain but not the others makes the
 * method that lacks it throw.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;

namespace MiraLor.Settings
{
    internal class DialogSettings : JsonSettings<IOldDialogSettings>
    {
        public DialogSettings(ILogger logger, string fileName) : base(logger, fileName)
        {
        }

        /// <summary>
        /// Every proxy wraps the interceptor passed in and is created anew on each call.
        /// IItemCollection&lt;IWindowPlacement&gt; gets the generic collection proxy, and
        /// IWindowPlacement, IRect and ISize each get their own Impl class.
        /// </summary>
        protected override object CreateInterfaceProxy(Type type, InterfaceInterceptor interfaceInterceptor)
        {
            if (type == typeof(IOldDialogSettings))
            {
                return new IOldDialogSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IItemCollection<IWindowPlacement>))
            {
                return new IItemCollectionImpl<IWindowPlacement>(interfaceInterceptor);
            }
            if (type == typeof(IWindowPlacement))
            {
                return new IWindowPlacementImpl(interfaceInterceptor);
            }

            if (type == typeof(IRect))
            {
                return new IRectImpl(interfaceInterceptor);
            }
            if (type == typeof(ISize))
            {
                return new ISizeImpl(interfaceInterceptor);
            }
            throw new InvalidOperationException("Invalid interface type");
        }

        /// <summary>
        /// Interfaces use TypeInfo(type, null, false, true, false). The collection passes
        /// IWindowPlacement as its item type with true, true, false. String, WindowState and double
        /// use the one-argument form.
        /// </summary>
        protected override QuareFen.Configuration.Core.TypeInfo CreateTypeInfo(Type type)
        {
            if (type == typeof(IOldDialogSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IWindowPlacement))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IItemCollection<IWindowPlacement>))
                return new QuareFen.Configuration.Core.TypeInfo(type, typeof(IWindowPlacement), true, true, false);
            if (type == typeof(string))
                return new QuareFen.Configuration.Core.TypeInfo(type);
            if (type == typeof(WindowState))
                return new QuareFen.Configuration.Core.TypeInfo(type);
            if (type == typeof(IRect))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(ISize))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(double))
                return new QuareFen.Configuration.Core.TypeInfo(type);

            throw new InvalidOperationException("Type mapping was not found");
        }

        /// <summary>
        /// Each list comes from the static GetPropertyInfo of the same Impl class the proxy branch
        /// uses. String, WindowState and double have a TypeInfo but no list, so they end in the
        /// throw below.
        /// </summary>
        protected override IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo(Type type)
        {
            if (type == typeof(IOldDialogSettings))
                return IOldDialogSettingsImpl.GetPropertyInfo();
            if (type == typeof(IItemCollection<IWindowPlacement>))
                return IItemCollectionImpl<IWindowPlacement>.GetPropertyInfo();
            if (type == typeof(IWindowPlacement))
                return IWindowPlacementImpl.GetPropertyInfo();
            if (type == typeof(IRect))
                return IRectImpl.GetPropertyInfo();
            if (type == typeof(ISize))
                return ISizeImpl.GetPropertyInfo();

            throw new InvalidOperationException("Invalid interface type");
        }
    }
}
