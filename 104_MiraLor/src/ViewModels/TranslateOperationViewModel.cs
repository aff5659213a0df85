/*
 * Runs a document translation as an operation that reports progress. StartAsync passes the current
 * user's account and token, this object as the progress sink, and a fresh cancellation token to
 * the translation view model. It then stores either the result or the translation error, so
 * callers must check both properties.
 */
using OfficeSuite.Translation;
using OfficeSuite.Translation.ViewModels;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using OfficeSuite;
using System;
using System.Threading.Tasks;

namespace MiraLor.ViewModels
{
    public class TranslateOperationViewModel : OperationViewModel, IProgress<float>
    {
        private readonly TranslationViewModel viewModel;
        private readonly IUserProvider userProvider;

        public TranslateOperationViewModel(TranslationViewModel viewModel, IUserProvider userProvider)
        {
            this.viewModel = viewModel;
            this.userProvider = userProvider;
            Title = OfficeSuite.Localization.LocalizersRegistry.Localize("TranslationView_Translate");
            Text = OfficeSuite.Localization.LocalizersRegistry.Localize("TranslationView_Translating");
        }

        public TranslationErrorException TranslationError { get; private set; }

        public DocumentTranslationResult TranslationResult { get; private set; }

        public void Report(float value)
        {
            // A fraction is scaled to a whole percentage and truncated, so 0.375 becomes 37.
            Progress = (int)(value * 100);
        }

        public override async Task StartAsync()
        {
            try
            {
                var user = userProvider.User;
                TranslationResult = await viewModel.Translate(user.Account, user.Token, this, CreateNewCancellationToken().Token);
            }
            catch (TranslationErrorException ex)
            {
                // Only TranslationErrorException is captured here, and all other exceptions reach
                // the caller. TranslationResult is left unchanged when an error is captured.
                this.TranslationError = ex;
            }
        }
    }
}
