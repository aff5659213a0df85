using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MiraLor.ViewModels;
using MiraLor.ViewModels.Translation;
using PDFCommon.DialogServices.Parameters;
using Prism.Commands;
using QuareFen.BrivoVia;
using QuareFen.Framework.Wpf.DialogService;

namespace PDFCommon.ViewModels
{
    /// <summary>
    /// Backs the PDF translate dialog: it loads the languages of the document's translation view model,
    /// translates the document into the chosen one and opens the translated file in the main window.
    /// A failed translation leaves the dialog open with the error's message.
    /// </summary>
    public class TranslateFileViewModel : DialogAware
    {
        private IUserProvider userProvider;
        private string errorMessage;

        public TranslateFileViewModel()
        {
            TranslateCommand = new DelegateCommand(async () => await TranslateAsync());
            CancelCommand = new DelegateCommand(() => RaiseRequestClose());
        }

        public DocumentTranslationViewModel TranslationViewModel { get; private set; }

        public int PagesCount { get; private set; }

        public string ContactSupportUrl { get; private set; }

        public string ErrorMessage
        {
            get => errorMessage;
            private set => SetProperty(ref errorMessage, value);
        }

        public ICommand TranslateCommand { get; }

        public ICommand CancelCommand { get; }

        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            var translateParameters = (TranslateFileParameters)parameters;
            userProvider = translateParameters.UserProvider;
            PagesCount = translateParameters.PagesCount;
            ContactSupportUrl = translateParameters.ContactSupportUrl;
            TranslationViewModel = translateParameters.TranslationViewModel;
            RaisePropertyChanged(nameof(TranslationViewModel));

            try
            {
                await TranslationViewModel.InitializeSupportedLanguages(CancellationToken.None);
            }
            catch (System.Exception e)
            {
                ErrorMessage = e.Message;
            }
        }

        private async Task TranslateAsync()
        {
            var operation = new DocumentTranslateOperationViewModel(TranslationViewModel, userProvider);
            await operation.StartAsync();
            if (operation.TranslationError != null)
            {
                ErrorMessage = operation.TranslationError.Message;
                return;
            }

            RaiseRequestClose();
            var result = operation.TranslationResult;
            if (result?.TranslatedFile != null && Application.Current?.MainWindow is MiraLor.MSWindow mainWindow)
            {
                await mainWindow.OpenTemporaryFile(result.TranslatedFile.FullName, result.TranslatedFileName);
            }
        }
    }
}
