/*
 * Typed settings proxies. Each class implements a settings interface by sending every property
 * read and write to InvokePropertyGetter or InvokePropertySetter, which it inherits from
 * InterfaceProxyBase. Each call passes the property's name and the interface that declares it, and
 * the getter's object result is cast back to the property's type. Properties typed as other
 * settings interfaces link the classes into a tree: the module root holds sections such as
 * WhatIsNew, TipOfTheDay and PDFExtraApp, and the PDF extra section holds win-back and rate-us
 * sections. Each class also has a static GetPropertyInfo that builds, on its first call, a list of
 * name/type descriptors in the same order as its properties.
 */
namespace MiraLor.Settings
{
    using QuareFen.Configuration.Core;
    using QuareFen.Configuration.Core.Box;
    using QuareFen.Configuration;
    using System.Collections.Generic;
    
    
    /// <summary>
    /// Root of the settings tree. Each of its eight properties is typed as another settings
    /// interface, so a read returns a whole section object rather than a scalar value, and callers
    /// drill down from here.
    /// </summary>
    internal class IModuleSettingsImpl : QuareFen.Configuration.InterfaceProxyBase, MiraLor.Settings.IModuleSettings {
        
        /// <summary>
        /// Cache of descriptors for this class, filled by GetPropertyInfo. It stays null until the
        /// first call, and the same list is returned on every later call.
        /// </summary>
        private static System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        
        /// <summary>
        /// Holds no state of its own. The interceptor goes straight to InterfaceProxyBase, so all
        /// reads and writes below depend on what that base does with it.
        /// </summary>
        public IModuleSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : 
                base(interfaceInterceptor) {
        }
        
        /// <summary>
        /// Every accessor in these classes follows this same pattern. The string literal must match
        /// the property name exactly, and it appears three times: in the getter, in the setter and
        /// in the GetPropertyInfo entry. Renaming a property means changing all three.
        /// </summary>
        public IOldWhatIsNewSettings WhatIsNew {
            get {
                // The second argument names the interface that declares the property, not this
                // class. The cast is a reference conversion, so a returned object that does not
                // implement IOldWhatIsNewSettings throws InvalidCastException here, while null
                // passes through as null.
                return ((IOldWhatIsNewSettings)(this.InvokePropertyGetter("WhatIsNew", typeof(IModuleSettings))));
            }
            set {
                // The value is handed over as object together with the same name and interface
                // type that the getter uses. Any storage or change notification is left to the
                // base.
                this.InvokePropertySetter("WhatIsNew", value, typeof(IModuleSettings));
            }
        }
        
        public IOldTipOfTheDayDialogSettings TipOfTheDay {
            get {
                return ((IOldTipOfTheDayDialogSettings)(this.InvokePropertyGetter("TipOfTheDay", typeof(IModuleSettings))));
            }
            set {
                this.InvokePropertySetter("TipOfTheDay", value, typeof(IModuleSettings));
            }
        }
        
        public IOldPromotionsAdmissionSettings PromotionsAdmission {
            get {
                return ((IOldPromotionsAdmissionSettings)(this.InvokePropertyGetter("PromotionsAdmission", typeof(IModuleSettings))));
            }
            set {
                this.InvokePropertySetter("PromotionsAdmission", value, typeof(IModuleSettings));
            }
        }
        
        /// <summary>
        /// Only the interface type of this section is fixed here. Which concrete proxy the base
        /// returns for it is not decided in this class.
        /// </summary>
        public ISheetsSettings SheetsApp {
            get {
                return ((ISheetsSettings)(this.InvokePropertyGetter("SheetsApp", typeof(IModuleSettings))));
            }
            set {
                this.InvokePropertySetter("SheetsApp", value, typeof(IModuleSettings));
            }
        }
        
        /// <summary>
        /// Typed as IPDFExtraSettings, which IPDFExtraSettingsImpl below implements along with
        /// IPDFSettings.
        /// </summary>
        public IPDFExtraSettings PDFExtraApp {
            get {
                return ((IPDFExtraSettings)(this.InvokePropertyGetter("PDFExtraApp", typeof(IModuleSettings))));
            }
            set {
                this.InvokePropertySetter("PDFExtraApp", value, typeof(IModuleSettings));
            }
        }
        
        /// <summary>
        /// Shares the IPDFSettings member set with PDFExtraApp, but it is a separate property name,
        /// so it is looked up separately from PDFExtraApp.
        /// </summary>
        public IPDFSettings PDFApp {
            get {
                return ((IPDFSettings)(this.InvokePropertyGetter("PDFApp", typeof(IModuleSettings))));
            }
            set {
                this.InvokePropertySetter("PDFApp", value, typeof(IModuleSettings));
            }
        }
        
        public IDocumentsSettings DocumentsApp {
            get {
                return ((IDocumentsSettings)(this.InvokePropertyGetter("DocumentsApp", typeof(IModuleSettings))));
            }
            set {
                this.InvokePropertySetter("DocumentsApp", value, typeof(IModuleSettings));
            }
        }
        
        public IOldWelcomeOnboardingDialogSettings WelcomeOnboarding {
            get {
                return ((IOldWelcomeOnboardingDialogSettings)(this.InvokePropertyGetter("WelcomeOnboarding", typeof(IModuleSettings))));
            }
            set {
                this.InvokePropertySetter("WelcomeOnboarding", value, typeof(IModuleSettings));
            }
        }
        
        /// <summary>
        /// Builds the descriptor list once: the null check makes later calls skip construction and
        /// return the cached list. The entries run in the same order as the properties above, one
        /// per property.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo() {
            // The field is assigned before the entries are added, so from that point the list is
            // no longer null and later calls go straight to the return.
            if ((IModuleSettingsImpl.propertyInfos == null)) {
                IModuleSettingsImpl.propertyInfos = new System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                // Arguments are the property name, its declared type, a third argument left null
                // here, and an optional DefaultValueAttribute. None of the eight sections of this
                // root declares a default, so the fourth argument is null in each entry.
                IModuleSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("WhatIsNew", typeof(IOldWhatIsNewSettings), null, null));
                IModuleSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("TipOfTheDay", typeof(IOldTipOfTheDayDialogSettings), null, null));
                IModuleSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("PromotionsAdmission", typeof(IOldPromotionsAdmissionSettings), null, null));
                IModuleSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("SheetsApp", typeof(ISheetsSettings), null, null));
                IModuleSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("PDFExtraApp", typeof(IPDFExtraSettings), null, null));
                IModuleSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("PDFApp", typeof(IPDFSettings), null, null));
                IModuleSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("DocumentsApp", typeof(IDocumentsSettings), null, null));
                IModuleSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("WelcomeOnboarding", typeof(IOldWelcomeOnboardingDialogSettings), null, null));
            }
            // Returned as IEnumerable, but the object is the cached List itself, so every caller
            // sees the same instance.
            return IModuleSettingsImpl.propertyInfos;
        }
    }
    
    /// <summary>
    /// Section with a single string value. Its descriptor gives no default, so any initial value
    /// comes from outside this class.
    /// </summary>
    internal class IOldWhatIsNewSettingsImpl : QuareFen.Configuration.InterfaceProxyBase, MiraLor.Settings.IOldWhatIsNewSettings {
        
        private static System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        
        public IOldWhatIsNewSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : 
                base(interfaceInterceptor) {
        }
        
        /// <summary>
        /// Because string is a reference type, the cast accepts null, and an unset value reads as
        /// null rather than throwing.
        /// </summary>
        public string ShowedVersion {
            get {
                return ((string)(this.InvokePropertyGetter("ShowedVersion", typeof(IOldWhatIsNewSettings))));
            }
            set {
                this.InvokePropertySetter("ShowedVersion", value, typeof(IOldWhatIsNewSettings));
            }
        }
        
        /// <summary>
        /// Same lazy pattern as the root: a single descriptor is created on the first call and
        /// reused afterwards.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo() {
            if ((IOldWhatIsNewSettingsImpl.propertyInfos == null)) {
                IOldWhatIsNewSettingsImpl.propertyInfos = new System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                IOldWhatIsNewSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("ShowedVersion", typeof(string), null, null));
            }
            return IOldWhatIsNewSettingsImpl.propertyInfos;
        }
    }
    
    /// <summary>
    /// Section pairing an int counter with a DateTime. Both are value types, so their getters
    /// unbox.
    /// </summary>
    internal class IOldTipOfTheDayDialogSettingsImpl : QuareFen.Configuration.InterfaceProxyBase, MiraLor.Settings.IOldTipOfTheDayDialogSettings {
        
        private static System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        
        public IOldTipOfTheDayDialogSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : 
                base(interfaceInterceptor) {
        }
        
        /// <summary>
        /// Unboxing requires the returned object to be a boxed int exactly. A null result throws
        /// NullReferenceException, and a boxed long or short throws InvalidCastException, even
        /// though the value would fit.
        /// </summary>
        public int TipNumber {
            get {
                return ((int)(this.InvokePropertyGetter("TipNumber", typeof(IOldTipOfTheDayDialogSettings))));
            }
            set {
                this.InvokePropertySetter("TipNumber", value, typeof(IOldTipOfTheDayDialogSettings));
            }
        }
        
        /// <summary>
        /// DateTime is also unboxed, so the same exact-type rule applies. Its descriptor has no
        /// DefaultValueAttribute.
        /// </summary>
        public System.DateTime LastTimeDisplayed {
            get {
                return ((System.DateTime)(this.InvokePropertyGetter("LastTimeDisplayed", typeof(IOldTipOfTheDayDialogSettings))));
            }
            set {
                this.InvokePropertySetter("LastTimeDisplayed", value, typeof(IOldTipOfTheDayDialogSettings));
            }
        }
        
        /// <summary>
        /// Two descriptors, in property order, with neither declaring a default.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo() {
            if ((IOldTipOfTheDayDialogSettingsImpl.propertyInfos == null)) {
                IOldTipOfTheDayDialogSettingsImpl.propertyInfos = new System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                IOldTipOfTheDayDialogSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("TipNumber", typeof(int), null, null));
                IOldTipOfTheDayDialogSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("LastTimeDisplayed", typeof(System.DateTime), null, null));
            }
            return IOldTipOfTheDayDialogSettingsImpl.propertyInfos;
        }
    }
    
    /// <summary>
    /// Section holding one string. Its get and set follow the same name-and-interface pattern.
    /// </summary>
    internal class IOldPromotionsAdmissionSettingsImpl : QuareFen.Configuration.InterfaceProxyBase, MiraLor.Settings.IOldPromotionsAdmissionSettings {
        
        private static System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        
        public IOldPromotionsAdmissionSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : 
                base(interfaceInterceptor) {
        }
        
        /// <summary>
        /// The read returns null when the base returns null, because the cast to string allows it.
        /// </summary>
        public string AllowForVersion {
            get {
                return ((string)(this.InvokePropertyGetter("AllowForVersion", typeof(IOldPromotionsAdmissionSettings))));
            }
            set {
                this.InvokePropertySetter("AllowForVersion", value, typeof(IOldPromotionsAdmissionSettings));
            }
        }
        
        /// <summary>
        /// Single descriptor with no default value.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo() {
            if ((IOldPromotionsAdmissionSettingsImpl.propertyInfos == null)) {
                IOldPromotionsAdmissionSettingsImpl.propertyInfos = new System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                IOldPromotionsAdmissionSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("AllowForVersion", typeof(string), null, null));
            }
            return IOldPromotionsAdmissionSettingsImpl.propertyInfos;
        }
    }
    
    /// <summary>
    /// Section with one bool flag. Its descriptor gives no default, unlike the bool flags in the
    /// PDF extra section.
    /// </summary>
    internal class ISheetsSettingsImpl : QuareFen.Configuration.InterfaceProxyBase, MiraLor.Settings.ISheetsSettings {
        
        private static System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        
        public ISheetsSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : 
                base(interfaceInterceptor) {
        }
        
        /// <summary>
        /// The cast unboxes a bool, so a null result from the getter throws rather than reading as
        /// false.
        /// </summary>
        public bool IsFormulaBoxExpanded {
            get {
                return ((bool)(this.InvokePropertyGetter("IsFormulaBoxExpanded", typeof(ISheetsSettings))));
            }
            set {
                this.InvokePropertySetter("IsFormulaBoxExpanded", value, typeof(ISheetsSettings));
            }
        }
        
        /// <summary>
        /// One descriptor, built on first use and then cached.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo() {
            if ((ISheetsSettingsImpl.propertyInfos == null)) {
                ISheetsSettingsImpl.propertyInfos = new System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                ISheetsSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("IsFormulaBoxExpanded", typeof(bool), null, null));
            }
            return ISheetsSettingsImpl.propertyInfos;
        }
    }
    
    /// <summary>
    /// Implements both IPDFSettings and IPDFExtraSettings in one proxy. Members from
    /// IPDFExtraSettings pass typeof(IPDFExtraSettings) and members from IPDFSettings pass
    /// typeof(IPDFSettings), so each call still names the interface that declares the property.
    /// When moving a property between the interfaces, the type argument must move with it.
    /// </summary>
    internal class IPDFExtraSettingsImpl : QuareFen.Configuration.InterfaceProxyBase, MiraLor.Settings.IPDFSettings, MiraLor.Settings.IPDFExtraSettings {
        
        private static System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        
        public IPDFExtraSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : 
                base(interfaceInterceptor) {
        }
        
        /// <summary>
        /// Unboxed as double. A boxed int or float from the getter would throw
        /// InvalidCastException, not convert.
        /// </summary>
        public double PageWidth {
            get {
                return ((double)(this.InvokePropertyGetter("PageWidth", typeof(IPDFExtraSettings))));
            }
            set {
                this.InvokePropertySetter("PageWidth", value, typeof(IPDFExtraSettings));
            }
        }
        
        public double PageHeight {
            get {
                return ((double)(this.InvokePropertyGetter("PageHeight", typeof(IPDFExtraSettings))));
            }
            set {
                this.InvokePropertySetter("PageHeight", value, typeof(IPDFExtraSettings));
            }
        }
        
        /// <summary>
        /// The only nullable value property here. Its descriptor below declares a null default.
        /// </summary>
        public System.Nullable<System.Drawing.Printing.PaperKind> Paper {
            get {
                // Unboxing to Nullable<PaperKind> accepts both a boxed PaperKind and null; a null
                // result reads as a value with HasValue false instead of throwing. For example, a
                // null object from the getter gives Paper == null.
                return ((System.Nullable<System.Drawing.Printing.PaperKind>)(this.InvokePropertyGetter("Paper", typeof(IPDFExtraSettings))));
            }
            set {
                this.InvokePropertySetter("Paper", value, typeof(IPDFExtraSettings));
            }
        }
        
        /// <summary>
        /// Collection properties have no setter, so callers change their contents through the
        /// returned IItemCollection rather than replacing them. ConvertLanguages and OCRLanguages
        /// follow the same rule.
        /// </summary>
        public QuareFen.Configuration.IItemCollection<string> PinnedHomeScreenFeatures {
            get {
                return ((QuareFen.Configuration.IItemCollection<string>)(this.InvokePropertyGetter("PinnedHomeScreenFeatures", typeof(IPDFExtraSettings))));
            }
        }
        
        /// <summary>
        /// Nested section: this value is itself a settings interface, with its own proxy class and
        /// descriptor list further down.
        /// </summary>
        public MiraLor.Settings.IOldPdfExtraWinBackSettings WinBackSettings {
            get {
                return ((MiraLor.Settings.IOldPdfExtraWinBackSettings)(this.InvokePropertyGetter("WinBackSettings", typeof(IPDFExtraSettings))));
            }
            set {
                this.InvokePropertySetter("WinBackSettings", value, typeof(IPDFExtraSettings));
            }
        }
        
        public bool OnboardingStarted {
            get {
                return ((bool)(this.InvokePropertyGetter("OnboardingStarted", typeof(IPDFExtraSettings))));
            }
            set {
                this.InvokePropertySetter("OnboardingStarted", value, typeof(IPDFExtraSettings));
            }
        }
        
        public bool IsLeftPaneCollapsed {
            get {
                return ((bool)(this.InvokePropertyGetter("IsLeftPaneCollapsed", typeof(IPDFExtraSettings))));
            }
            set {
                this.InvokePropertySetter("IsLeftPaneCollapsed", value, typeof(IPDFExtraSettings));
            }
        }
        
        public bool IsRightPaneCollapsed {
            get {
                return ((bool)(this.InvokePropertyGetter("IsRightPaneCollapsed", typeof(IPDFExtraSettings))));
            }
            set {
                this.InvokePropertySetter("IsRightPaneCollapsed", value, typeof(IPDFExtraSettings));
            }
        }
        
        /// <summary>
        /// A plain int counter with no default in its descriptor. Like every int here, it throws on
        /// a null read.
        /// </summary>
        public int RemainingOneOffFallbacks {
            get {
                return ((int)(this.InvokePropertyGetter("RemainingOneOffFallbacks", typeof(IPDFExtraSettings))));
            }
            set {
                this.InvokePropertySetter("RemainingOneOffFallbacks", value, typeof(IPDFExtraSettings));
            }
        }
        
        /// <summary>
        /// Second nested section under PDF extra, described by IOldPdfExtraRateUsSettingsImpl
        /// below.
        /// </summary>
        public MiraLor.Settings.IOldPdfExtraRateUsSettings RateUsSettings {
            get {
                return ((MiraLor.Settings.IOldPdfExtraRateUsSettings)(this.InvokePropertyGetter("RateUsSettings", typeof(IPDFExtraSettings))));
            }
            set {
                this.InvokePropertySetter("RateUsSettings", value, typeof(IPDFExtraSettings));
            }
        }
        
        /// <summary>
        /// From this property on, the members belong to IPDFSettings, and the getter and setter
        /// name that interface instead of IPDFExtraSettings.
        /// </summary>
        public int SignaturesCount {
            get {
                return ((int)(this.InvokePropertyGetter("SignaturesCount", typeof(IPDFSettings))));
            }
            set {
                this.InvokePropertySetter("SignaturesCount", value, typeof(IPDFSettings));
            }
        }
        
        /// <summary>
        /// Read-only like PinnedHomeScreenFeatures, but declared on IPDFSettings, so the lookup
        /// passes that interface type.
        /// </summary>
        public QuareFen.Configuration.IItemCollection<string> ConvertLanguages {
            get {
                return ((QuareFen.Configuration.IItemCollection<string>)(this.InvokePropertyGetter("ConvertLanguages", typeof(IPDFSettings))));
            }
        }
        
        public QuareFen.Configuration.IItemCollection<string> OCRLanguages {
            get {
                return ((QuareFen.Configuration.IItemCollection<string>)(this.InvokePropertyGetter("OCRLanguages", typeof(IPDFSettings))));
            }
        }
        
        public bool IsCompressImagesEnabled {
            get {
                return ((bool)(this.InvokePropertyGetter("IsCompressImagesEnabled", typeof(IPDFSettings))));
            }
            set {
                this.InvokePropertySetter("IsCompressImagesEnabled", value, typeof(IPDFSettings));
            }
        }
        
        public int CompressImagesPercentage {
            get {
                return ((int)(this.InvokePropertyGetter("CompressImagesPercentage", typeof(IPDFSettings))));
            }
            set {
                this.InvokePropertySetter("CompressImagesPercentage", value, typeof(IPDFSettings));
            }
        }
        
        public bool IsCompressImagesDpiEnabled {
            get {
                return ((bool)(this.InvokePropertyGetter("IsCompressImagesDpiEnabled", typeof(IPDFSettings))));
            }
            set {
                this.InvokePropertySetter("IsCompressImagesDpiEnabled", value, typeof(IPDFSettings));
            }
        }
        
        public int CompressImagesDpi {
            get {
                return ((int)(this.InvokePropertyGetter("CompressImagesDpi", typeof(IPDFSettings))));
            }
            set {
                this.InvokePropertySetter("CompressImagesDpi", value, typeof(IPDFSettings));
            }
        }
        
        public bool ScanRecognizeText {
            get {
                return ((bool)(this.InvokePropertyGetter("ScanRecognizeText", typeof(IPDFSettings))));
            }
            set {
                this.InvokePropertySetter("ScanRecognizeText", value, typeof(IPDFSettings));
            }
        }
        
        /// <summary>
        /// Eighteen descriptors in one list: the ten IPDFExtraSettings members come first, then the
        /// eight IPDFSettings members, matching the order of the properties. The descriptors carry
        /// only name and type, not the declaring interface, so this list does not show which
        /// interface each entry comes from.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo() {
            if ((IPDFExtraSettingsImpl.propertyInfos == null)) {
                IPDFExtraSettingsImpl.propertyInfos = new System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("PageWidth", typeof(double), null, null));
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("PageHeight", typeof(double), null, null));
                // The default is declared as null, which fits only because the type is nullable. A
                // DefaultValueAttribute built from null holds a null Value.
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("Paper", typeof(System.Nullable<System.Drawing.Printing.PaperKind>), null, new System.ComponentModel.DefaultValueAttribute(null)));
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("PinnedHomeScreenFeatures", typeof(QuareFen.Configuration.IItemCollection<string>), null, null));
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("WinBackSettings", typeof(MiraLor.Settings.IOldPdfExtraWinBackSettings), null, null));
                // The three bool flags here and the two pane flags after it declare false, so
                // their default is stated explicitly, not left implied.
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("OnboardingStarted", typeof(bool), null, new System.ComponentModel.DefaultValueAttribute(false)));
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("IsLeftPaneCollapsed", typeof(bool), null, new System.ComponentModel.DefaultValueAttribute(false)));
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("IsRightPaneCollapsed", typeof(bool), null, new System.ComponentModel.DefaultValueAttribute(false)));
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("RemainingOneOffFallbacks", typeof(int), null, null));
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("RateUsSettings", typeof(MiraLor.Settings.IOldPdfExtraRateUsSettings), null, null));
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("SignaturesCount", typeof(int), null, null));
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("ConvertLanguages", typeof(QuareFen.Configuration.IItemCollection<string>), null, null));
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("OCRLanguages", typeof(QuareFen.Configuration.IItemCollection<string>), null, null));
                // Compression is declared on by default, with a percentage of 30 in the next
                // entry. The percentage is an int, so its default is a boxed int, which matches
                // the unboxing cast in its getter.
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("IsCompressImagesEnabled", typeof(bool), null, new System.ComponentModel.DefaultValueAttribute(true)));
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("CompressImagesPercentage", typeof(int), null, new System.ComponentModel.DefaultValueAttribute(30)));
                // The dpi switch is declared off by default, while the dpi value after it has its
                // own default of 4. Each default is declared on its own entry.
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("IsCompressImagesDpiEnabled", typeof(bool), null, new System.ComponentModel.DefaultValueAttribute(false)));
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("CompressImagesDpi", typeof(int), null, new System.ComponentModel.DefaultValueAttribute(4)));
                // Declared default of true. This entry and the image-compression switch are the
                // only true defaults in the list.
                IPDFExtraSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("ScanRecognizeText", typeof(bool), null, new System.ComponentModel.DefaultValueAttribute(true)));
            }
            // The same cached list is returned on each call, eighteen entries long once built.
            return IPDFExtraSettingsImpl.propertyInfos;
        }
    }
    
    /// <summary>
    /// Win-back section: an expiry value plus two display sections of the same interface type.
    /// DialogSettings and BanderolSettings are told apart only by their property names.
    /// </summary>
    internal class IOldPdfExtraWinBackSettingsImpl : QuareFen.Configuration.InterfaceProxyBase, MiraLor.Settings.IOldPdfExtraWinBackSettings {
        
        private static System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        
        public IOldPdfExtraWinBackSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : 
                base(interfaceInterceptor) {
        }
        
        /// <summary>
        /// Unboxed as long. The stored object must be a boxed long; for example, a boxed int
        /// holding 5 throws InvalidCastException here instead of reading 5.
        /// </summary>
        public long ExpirationTime {
            get {
                return ((long)(this.InvokePropertyGetter("ExpirationTime", typeof(IOldPdfExtraWinBackSettings))));
            }
            set {
                this.InvokePropertySetter("ExpirationTime", value, typeof(IOldPdfExtraWinBackSettings));
            }
        }
        
        /// <summary>
        /// Both display properties have the type IPdfExtraWinBackDisplaySettings. Each lookup is
        /// keyed by its own name, so they are read and written separately.
        /// </summary>
        public MiraLor.Settings.IPdfExtraWinBackDisplaySettings DialogSettings {
            get {
                return ((MiraLor.Settings.IPdfExtraWinBackDisplaySettings)(this.InvokePropertyGetter("DialogSettings", typeof(IOldPdfExtraWinBackSettings))));
            }
            set {
                this.InvokePropertySetter("DialogSettings", value, typeof(IOldPdfExtraWinBackSettings));
            }
        }
        
        public MiraLor.Settings.IPdfExtraWinBackDisplaySettings BanderolSettings {
            get {
                return ((MiraLor.Settings.IPdfExtraWinBackDisplaySettings)(this.InvokePropertyGetter("BanderolSettings", typeof(IOldPdfExtraWinBackSettings))));
            }
            set {
                this.InvokePropertySetter("BanderolSettings", value, typeof(IOldPdfExtraWinBackSettings));
            }
        }
        
        /// <summary>
        /// Three descriptors, none declaring a default, in property order.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo() {
            if ((IOldPdfExtraWinBackSettingsImpl.propertyInfos == null)) {
                IOldPdfExtraWinBackSettingsImpl.propertyInfos = new System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                IOldPdfExtraWinBackSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("ExpirationTime", typeof(long), null, null));
                IOldPdfExtraWinBackSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("DialogSettings", typeof(MiraLor.Settings.IPdfExtraWinBackDisplaySettings), null, null));
                IOldPdfExtraWinBackSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("BanderolSettings", typeof(MiraLor.Settings.IPdfExtraWinBackDisplaySettings), null, null));
            }
            return IOldPdfExtraWinBackSettingsImpl.propertyInfos;
        }
    }
    
    /// <summary>
    /// Display counters for a win-back item, all ints. Only DisplayDay declares a default.
    /// </summary>
    internal class IPdfExtraWinBackDisplaySettingsImpl : QuareFen.Configuration.InterfaceProxyBase, MiraLor.Settings.IPdfExtraWinBackDisplaySettings {
        
        private static System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        
        public IPdfExtraWinBackDisplaySettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : 
                base(interfaceInterceptor) {
        }
        
        /// <summary>
        /// Like every int here, the getter unboxes, so a null result throws.
        /// </summary>
        public int DisplayDay {
            get {
                return ((int)(this.InvokePropertyGetter("DisplayDay", typeof(IPdfExtraWinBackDisplaySettings))));
            }
            set {
                this.InvokePropertySetter("DisplayDay", value, typeof(IPdfExtraWinBackDisplaySettings));
            }
        }
        
        public int DisplayCount {
            get {
                return ((int)(this.InvokePropertyGetter("DisplayCount", typeof(IPdfExtraWinBackDisplaySettings))));
            }
            set {
                this.InvokePropertySetter("DisplayCount", value, typeof(IPdfExtraWinBackDisplaySettings));
            }
        }
        
        public int DisplayCountPerDay {
            get {
                return ((int)(this.InvokePropertyGetter("DisplayCountPerDay", typeof(IPdfExtraWinBackDisplaySettings))));
            }
            set {
                this.InvokePropertySetter("DisplayCountPerDay", value, typeof(IPdfExtraWinBackDisplaySettings));
            }
        }
        
        public static System.Collections.Generic.IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo() {
            if ((IPdfExtraWinBackDisplaySettingsImpl.propertyInfos == null)) {
                IPdfExtraWinBackDisplaySettingsImpl.propertyInfos = new System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                // DisplayDay's default is int.MaxValue, declared as a boxed int, the same type its
                // getter unboxes. Arithmetic that adds to this default can overflow: in an
                // unchecked context, int.MaxValue + 1 wraps to int.MinValue.
                IPdfExtraWinBackDisplaySettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("DisplayDay", typeof(int), null, new System.ComponentModel.DefaultValueAttribute(int.MaxValue)));
                // DisplayCount and DisplayCountPerDay declare no default.
                IPdfExtraWinBackDisplaySettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("DisplayCount", typeof(int), null, null));
                IPdfExtraWinBackDisplaySettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("DisplayCountPerDay", typeof(int), null, null));
            }
            return IPdfExtraWinBackDisplaySettingsImpl.propertyInfos;
        }
    }
    
    /// <summary>
    /// Rate-us section: a version string, a DateTime and three int document counters.
    /// </summary>
    internal class IOldPdfExtraRateUsSettingsImpl : QuareFen.Configuration.InterfaceProxyBase, MiraLor.Settings.IOldPdfExtraRateUsSettings {
        
        private static System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo> propertyInfos;
        
        public IOldPdfExtraRateUsSettingsImpl(QuareFen.Configuration.Core.InterfaceInterceptor interfaceInterceptor) : 
                base(interfaceInterceptor) {
        }
        
        /// <summary>
        /// A string, so an unset value reads as null rather than throwing.
        /// </summary>
        public string DoNotShowVersion {
            get {
                return ((string)(this.InvokePropertyGetter("DoNotShowVersion", typeof(IOldPdfExtraRateUsSettings))));
            }
            set {
                this.InvokePropertySetter("DoNotShowVersion", value, typeof(IOldPdfExtraRateUsSettings));
            }
        }
        
        /// <summary>
        /// The DateTime is unboxed, and its descriptor declares no default value.
        /// </summary>
        public System.DateTime DoNotShowBeforeDate {
            get {
                return ((System.DateTime)(this.InvokePropertyGetter("DoNotShowBeforeDate", typeof(IOldPdfExtraRateUsSettings))));
            }
            set {
                this.InvokePropertySetter("DoNotShowBeforeDate", value, typeof(IOldPdfExtraRateUsSettings));
            }
        }
        
        /// <summary>
        /// The three counters share one pattern. Each is an int with no declared default, and a
        /// read unboxes the result and throws on null.
        /// </summary>
        public int OpenedDocuments {
            get {
                return ((int)(this.InvokePropertyGetter("OpenedDocuments", typeof(IOldPdfExtraRateUsSettings))));
            }
            set {
                this.InvokePropertySetter("OpenedDocuments", value, typeof(IOldPdfExtraRateUsSettings));
            }
        }
        
        public int SavedDocuments {
            get {
                return ((int)(this.InvokePropertyGetter("SavedDocuments", typeof(IOldPdfExtraRateUsSettings))));
            }
            set {
                this.InvokePropertySetter("SavedDocuments", value, typeof(IOldPdfExtraRateUsSettings));
            }
        }
        
        public int ConvertedDocuments {
            get {
                return ((int)(this.InvokePropertyGetter("ConvertedDocuments", typeof(IOldPdfExtraRateUsSettings))));
            }
            set {
                this.InvokePropertySetter("ConvertedDocuments", value, typeof(IOldPdfExtraRateUsSettings));
            }
        }
        
        /// <summary>
        /// Five descriptors, in the same order as the five properties above.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<QuareFen.Configuration.Core.Box.PropertyInfo> GetPropertyInfo() {
            if ((IOldPdfExtraRateUsSettingsImpl.propertyInfos == null)) {
                IOldPdfExtraRateUsSettingsImpl.propertyInfos = new System.Collections.Generic.List<QuareFen.Configuration.Core.Box.PropertyInfo>();
                IOldPdfExtraRateUsSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("DoNotShowVersion", typeof(string), null, null));
                IOldPdfExtraRateUsSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("DoNotShowBeforeDate", typeof(System.DateTime), null, null));
                IOldPdfExtraRateUsSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("OpenedDocuments", typeof(int), null, null));
                IOldPdfExtraRateUsSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("SavedDocuments", typeof(int), null, null));
                IOldPdfExtraRateUsSettingsImpl.propertyInfos.Add(new QuareFen.Configuration.Core.Box.PropertyInfo("ConvertedDocuments", typeof(int), null, null));
            }
            // Returns the cached list, built the first time this method was called.
            return IOldPdfExtraRateUsSettingsImpl.propertyInfos;
        }
    }
}
