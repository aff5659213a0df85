/*
 * Adapts the Windows Store rating service to the PDF editor by passing both providers to the base
 * class and supplying its own mutex name.
 */
using MiraLor.Controls.Dialogs.RateProduct.RateProductConfigProvider;
using MiraLor.WindowsStore;


namespace PDFEditorApp.WindowsStore
{
    internal class UwpPdfEditorProductRatingService : WindowsStoreProductRatingService
    {
        public UwpPdfEditorProductRatingService(IRateProductConfigurationProvider configProvider, IRateProductSettingsProvider settingsProvider) : base(configProvider, settingsProvider) {}

        /// <summary>
        /// A fixed constant, so every instance of this service reports the same name.
        /// </summary>
        protected override string MutexName => "74366278-D78F-434F-BFA6-68465861A754 : PdfExtra RateProduct";
    }
}
