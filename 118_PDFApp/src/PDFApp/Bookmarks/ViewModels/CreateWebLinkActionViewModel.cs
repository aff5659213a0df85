/*
 * View model for the modal dialog that creates or edits a web-link bookmark action. It starts with
 * the saved URI history as choices. On OK, it rejects an empty URI, builds a URI action, puts a
 * new URI at the front of the history and saves it, and then sets DialogResult to true.
 */
using System.Collections.ObjectModel;
using System.Linq;
using MiraLor;
using OfficeSuite.Localization;
using Prism.Commands;
using Prism.Mvvm;

namespace PDFApp.Bookmarks.ViewModels
{
    public class CreateWebLinkActionViewModel : BindableBase
    {
        private string _uri;
        private bool? _dialogResult;
        private DelegateCommand _okCommand;
        private DelegateCommand _cancelCommand;
        private bool _isLinkInvalid;

        public CreateWebLinkActionViewModel()
        {
            // Works on a copy, so the saved settings change only when AddToHistoryList writes the
            // list back.
            URIHistoryList = new ObservableCollection<string>(BookmarksSettings.URIHistoryList);
            InitCommands();
        }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            private set { SetProperty(ref _dialogResult, value); }
        }

        public bool IsLinkInvalid
        {
            get { return _isLinkInvalid; }
            set { SetProperty(ref _isLinkInvalid, value); }
        }

        public string URI
        {
            get { return _uri; }
            set { SetProperty(ref _uri, value); }
        }

        public ObservableCollection<string> URIHistoryList { get; private set; }

        public System.Windows.Input.ICommand OkCommand
        {
            get { return _okCommand; }
        }

        public System.Windows.Input.ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }

        public WebLinkActionViewModel Action { get; private set; }

        private void InitCommands()
        {
            _okCommand = new DelegateCommand(Ok);
            _cancelCommand = new DelegateCommand(Cancel);
        }

        private void Cancel()
        {
            DialogResult = false;
        }

        /// <summary>
        /// Action is set before DialogResult becomes true, so callers that check the result can
        /// read Action.
        /// </summary>
        private void Ok()
        {
            ValidateLink();

            if (IsLinkInvalid == false)
            {
                Action = CreateURIAction();
                AddToHistoryList();
                DialogResult = true;
            }
        }

        private void AddToHistoryList()
        {
            // A URI already in the history is not moved or duplicated. A new one goes first, so
            // the list runs from newest to oldest.
            if (URIHistoryList.Contains(URI) == false && string.IsNullOrEmpty(URI) == false)
            {
                URIHistoryList.Insert(0, URI);

                // Saves the whole list every time a URI is added.
                BookmarksSettings.URIHistoryList = URIHistoryList.ToList();
            }

        }

        private void ValidateLink()
        {
            IsLinkInvalid = false;

            // Null or empty is the only text rejected; the URI's format is not checked.
            if (string.IsNullOrEmpty(URI))
            {
                GaldeTix.Show(LocalizersRegistry.Localize("EditUrl_EmptyUrl"), LocalizersRegistry.Localize("BookmarkWebLinkDialogTitle"));

                IsLinkInvalid = true;
            }
        }

        private WebLinkActionViewModel CreateURIAction()
        {
            PDF.ActionURI actionUri = PDF.ActionURI.Create(URI, false);
            return new WebLinkActionViewModel(actionUri);
        }
    }
}
