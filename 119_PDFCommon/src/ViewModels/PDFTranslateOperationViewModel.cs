/*
 * Sets the dialog's Title and Text from the localized resources TranslatingDocumentTitle and
 * TranslatingDocumentMessage; all other behavior comes from TranslateOperationViewModel.
 */
using MiraLor.ViewModels;
using OfficeSuite.Localization;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using OfficeSuite.Translation.ViewModels;

namespace PDFCommon.ViewModels
{
    public class PDFTranslateOperationViewModel : TranslateOperationViewModel
    {
        public PDFTranslateOperationViewModel(TranslationViewModel viewModel, IUserProvider userProvider) : base(viewModel, userProvider)
        {
            Title = LocalizersRegistry.Localize("TranslatingDocumentTitle");
            Text = LocalizersRegistry.Localize("TranslatingDocumentMessage");
        }
    }
}
