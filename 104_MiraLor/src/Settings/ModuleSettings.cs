/*
 * Supplies the JSON settings base with what it needs for the module settings tree rooted at
 * IModuleSettings. That is a proxy object for each settings interface, a TypeInfo for each
 * interface, collection and value type its properties use, and the static property list of each
 * interface. Dispatch is by exact Type equality in if-chains, so the branches never overlap and
 * their order only affects how many comparisons run. An interface present in one chain but missing
 * from another makes the method lacking it throw InvalidOperationException, so the three chains
 * are extended together.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core;
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;

namespace MiraLor.Settings
{
    internal class ModuleSettings : JsonSettings<IModuleSettings>
    {
        public ModuleSettings(ILogger logger, string fileName) : base(logger, fileName)
        {
        }

        /// <summary>
        /// Builds the proxy for a settings interface by wrapping the given interceptor in the
        /// matching Impl class, with a new object on each call. The root, each nested settings
        /// interface and both collection types have a branch here. Plain values such as string or
        /// int have none.
        /// </summary>
        protected override object CreateInterfaceProxy(Type type, InterfaceInterceptor interfaceInterceptor)
        {
            if (type == typeof(IModuleSettings))
            {
                return new IModuleSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldWhatIsNewSettings))
            {
                return new IOldWhatIsNewSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldTipOfTheDayDialogSettings))
            {
                return new IOldTipOfTheDayDialogSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldPromotionsAdmissionSettings))
            {
                return new IOldPromotionsAdmissionSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(ISheetsSettings))
            {
                return new ISheetsSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IPDFExtraSettings))
            {
                return new IPDFExtraSettingsImpl(interfaceInterceptor);
            }
            // Collections of strings and of ICaptionSettings share the generic
            // IItemCollectionImpl<T>. Because typeof compares closed generic types, each type
            // argument still needs a branch of its own.
            if (type == typeof(IItemCollection<string>))
            {
                return new IItemCollectionImpl<string>(interfaceInterceptor);
            }
            if (type == typeof(IOldPdfExtraWinBackSettings))
            {
                return new IOldPdfExtraWinBackSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IPdfExtraWinBackDisplaySettings))
            {
                return new IPdfExtraWinBackDisplaySettingsImpl(interfaceInterceptor);
            }

            if (type == typeof(IOldPdfExtraRateUsSettings))
            {
                return new IOldPdfExtraRateUsSettingsImpl(interfaceInterceptor);
            }
            
            if (type == typeof(IPDFSettings))
            {
                return new IPDFSettingsImpl(interfaceInterceptor);
            }
            
            if (type == typeof(IDocumentsSettings))
            {
                return new IDocumentsSettingsImpl(interfaceInterceptor);
            }
                
            if (type == typeof(IItemCollection<ICaptionSettings>))
            {
                return new IItemCollectionImpl<ICaptionSettings>(interfaceInterceptor);
            }
            // ICaptionSettings also has a proxy of its own, matching the item type that
            // CreateTypeInfo gives the caption collection.
            if (type == typeof(ICaptionSettings))
            {
                return new ICaptionSettingsImpl(interfaceInterceptor);
            }
            if (type == typeof(IOldWelcomeOnboardingDialogSettings))
            {
                return new IOldWelcomeOnboardingDialogSettingsImpl(interfaceInterceptor);
            }
            // Reached for any type not listed above, including string, int or PaperKind?, which
            // have a TypeInfo but no proxy.
            throw new InvalidOperationException("Invalid interface type");
        }

        /// <summary>
        /// Three TypeInfo shapes appear. Nested interfaces use (type, null, false, true, false),
        /// and collections pass their item type with true, true, false. Plain values such as
        /// string, int, DateTime, bool, double and long use the one-argument constructor.
        /// </summary>
        protected override QuareFen.Configuration.Core.TypeInfo CreateTypeInfo(Type type)
        {
            if (type == typeof(IModuleSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldWhatIsNewSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldTipOfTheDayDialogSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldPromotionsAdmissionSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(ISheetsSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IPDFExtraSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IPDFSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IDocumentsSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldWelcomeOnboardingDialogSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(string))
                return new QuareFen.Configuration.Core.TypeInfo(type);
            if (type == typeof(int))
                return new QuareFen.Configuration.Core.TypeInfo(type);
            if (type == typeof(System.DateTime))
                return new QuareFen.Configuration.Core.TypeInfo(type);
            if (type == typeof(bool))
                return new QuareFen.Configuration.Core.TypeInfo(type);
            if (type == typeof(double))
                return new QuareFen.Configuration.Core.TypeInfo(type);
            // PaperKind? is the only entry built with the flags false, false, true, which sets
            // this nullable enum apart from both the interfaces and the plain values.
            if (type == typeof(PaperKind?))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, false, true);
            // The second argument names the collection's item type, string here, matching the
            // collection's type argument. String has its own one-argument entry above.
            if (type == typeof(IItemCollection<string>))
                return new QuareFen.Configuration.Core.TypeInfo(type, typeof(string), true, true, false);
            if (type == typeof(IOldPdfExtraWinBackSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(IOldPdfExtraRateUsSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(long))
                return new QuareFen.Configuration.Core.TypeInfo(type);
            if (type == typeof(IPdfExtraWinBackDisplaySettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            if (type == typeof(ICaptionSettings))
                return new QuareFen.Configuration.Core.TypeInfo(type, null, false, true, false);
            // The caption collection names ICaptionSettings as its item type, and that interface
            // has its own entry just above.
            if (type == typeof(IItemCollection<ICaptionSettings>))
                return new QuareFen.Configuration.Core.TypeInfo(type, typeof(ICaptionSettings), true, true, false);

            // For example, a property typed as non-nullable PaperKind ends here, since
            // typeof(PaperKind) and typeof(PaperKind?) are different types.
            throw new InvalidOperationException("Type mapping was not found");
        }

        /// <summary>
        /// Returns the static property list of the same Impl class that CreateInterfaceProxy builds
        /// for the type, so both branches for an interface refer to one class.
        /// </summary>
        protected override IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo(Type type)
        {
            if (type == typeof(IModuleSettings))
                return IModuleSettingsImpl.GetPropertyInfo();
            if (type == typeof(IOldWhatIsNewSettings))
                return IOldWhatIsNewSettingsImpl.GetPropertyInfo();
            if (type == typeof(IOldTipOfTheDayDialogSettings))
                return IOldTipOfTheDayDialogSettingsImpl.GetPropertyInfo();
            if (type == typeof(IOldPromotionsAdmissionSettings))
                return IOldPromotionsAdmissionSettingsImpl.GetPropertyInfo();
            if (type == typeof(ISheetsSettings))
                return ISheetsSettingsImpl.GetPropertyInfo();
            if (type == typeof(IPDFExtraSettings))
                return IPDFExtraSettingsImpl.GetPropertyInfo();
            if (type == typeof(IItemCollection<string>))
                return IItemCollectionImpl<string>.GetPropertyInfo();
            if (type == typeof(IOldPdfExtraWinBackSettings))
                return IOldPdfExtraWinBackSettingsImpl.GetPropertyInfo();
            if (type == typeof(IPdfExtraWinBackDisplaySettings))
                return IPdfExtraWinBackDisplaySettingsImpl.GetPropertyInfo();
            if (type == typeof(IOldPdfExtraRateUsSettings))
                return IOldPdfExtraRateUsSettingsImpl.GetPropertyInfo();
            if (type == typeof(IPDFSettings))
                return IPDFSettingsImpl.GetPropertyInfo();
            if (type == typeof(ICaptionSettings))
                return ICaptionSettingsImpl.GetPropertyInfo();
            if (type == typeof(IDocumentsSettings))
                return IDocumentsSettingsImpl.GetPropertyInfo();
            if (type == typeof(IItemCollection<ICaptionSettings>))
                return IItemCollectionImpl<ICaptionSettings>.GetPropertyInfo();
            if (type == typeof(IOldWelcomeOnboardingDialogSettings))
                return IOldWelcomeOnboardingDialogSettingsImpl.GetPropertyInfo();

            // Value types such as string, int or PaperKind? have no property list and end here, as
            // does any interface missing from the chain above.
            throw new InvalidOperationException("Invalid interface type");
        }
    }
}
