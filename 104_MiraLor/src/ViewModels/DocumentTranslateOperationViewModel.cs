/*
 * An operation that runs a document translation or download through DocumentTranslationViewModel
 * and passes progress back to itself. It keeps either the result or the translation error for the
 * caller to read after StartAsync finishes.
 */
using System.Threading.Tasks;
using QuareFen;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using OfficeSuite.Translation;
using System;
using System.IO;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.ViewModels.Translation;

namespace MiraLor.ViewModels
{
    public class DocumentTranslateOperationViewModel : OperationViewModel, IProgress<float>
    {
        private readonly DocumentTranslationViewModel viewModel;
        private readonly IUserProvider userProvider;
        private readonly FileInfo destFileInfo;


        public DocumentTranslateOperationViewModel(DocumentTranslationViewModel viewModel, IUserProvider userProvider, FileInfo destFileInfo = null, TranslationOperationType translationOperation = TranslationOperationType.Translate)
        {
            this.viewModel = viewModel;
            this.userProvider = userProvider;
            this.destFileInfo = destFileInfo;
            // Only Translate and Download set the texts; any other operation type leaves Title and
            // Text at their defaults.
            switch(translationOperation)
            {
                case TranslationOperationType.Translate:
                    Title = SharedStrings.TranslationView_Translate;
                    Text = SharedStrings.TranslationView_Translating;
                    break;
                case TranslationOperationType.Download:
                    Title = SharedStrings.TranslationProgress_DownloadFile_Title;
                    Text = SharedStrings.TranslationProgress_Downloading;
                    OptionalText = SharedStrings.TranslationProgress_DownloadingDesc;
                    break;
            }
        }

        public TranslationErrorException TranslationError { get; private set;}

        public DocumentTranslationResult TranslationResult { get; private set;}

        /// <summary>
        /// The translator reports a fraction from 0 to 1, which becomes a percentage; the cast
        /// truncates, so 0.425 gives 42.
        /// </summary>
        public void Report(float value) => Progress = (int)(value * 100f);

        public override async Task StartAsync()
        {
            try
            {
                User user = userProvider.User;
                // The current user's account and token are read when the operation starts. Each
                // start gets a new cancellation token, and a null destFileInfo is passed through
                // unchanged.
                TranslationResult = await viewModel.Translate(user.Account, user.Token, this, CreateNewCancellationToken().Token, destFileInfo);
            }
            catch (TranslationErrorException exception)
            {
                TranslationError = exception;
            }
        }
    }
}
