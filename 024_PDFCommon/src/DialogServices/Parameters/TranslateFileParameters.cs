/*
 * Bundles what the translate dialog needs: a user provider, the document translation view model,
 * the page count and a support contact URL string. Each value is stored exactly as passed, with no
 * null checks or copying.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.ViewModels.Translation;

namespace PDFCommon.DialogServices.Parameters
{
    public class TranslateFileParameters : IDialogParameters
    {
        public TranslateFileParameters(IUserProvider userProvider,
            DocumentTranslationViewModel translationViewModel,
            int pagesCount, string contactSupportUrl)
        {
            UserProvider         = userProvider;
            TranslationViewModel = translationViewModel;
            PagesCount           = pagesCount;
            ContactSupportUrl    = contactSupportUrl;
        }

        public IUserProvider UserProvider         { get; }
        public DocumentTranslationViewModel TranslationViewModel { get; }
        public int PagesCount           { get; }
        public string ContactSupportUrl    { get; }
    }
}
