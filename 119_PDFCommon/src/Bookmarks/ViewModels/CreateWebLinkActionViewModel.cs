/*
 * Backs the dialog that creates a web-link bookmark action. It reads the active document and the
 * saved URI history when constructed. Ok checks the URI, builds a WebLinkActionViewModel on the
 * active document, stores the URI in the history and sets DialogResult to true. Cancel only sets
 * DialogResult to false.
 */
using MiraLor;
using OfficeSuite.Localization;
using PDF;
using DelegateCommand = Prism.Commands.DelegateCommand;
using PDFCommon.Bookmarks.ViewModels;
using PDFCommon.Utils;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace PDFCommon.Bookmarks.ViewModels
{
    public class CreateWebLinkActionViewModel : BindableBase
    {
        private PdfDocumentViewModel _model;
        private string _uri;
        private bool? _dialogResult;
        private DelegateCommand _okCommand;
        private DelegateCommand _cancelCommand;
        private bool _isLinkInvalid;

        /// <summary>
        /// Throws if no PDF document view model is active, because the action has to be created
        /// inside that document.
        /// </summary>
        public CreateWebLinkActionViewModel()
        {
            _model = PDFApplication.ActivePdfDocumentViewModel;

            if (_model == null)
            {
                throw new ArgumentNullException("PdfDocumentViewModel is null");
            }

            // Copies the saved history into an observable collection, so entries added later
            // appear in bound lists.
            URIHistoryList = new ObservableCollection<string>(BookmarksSettings.URIHistoryList);
            InitCommands();
        }

        /// <summary>
        /// The value stays null until Ok succeeds, which makes it true, or Cancel runs, which makes
        /// it false.
        /// </summary>
        public bool? DialogResult
        {
            get
            {
                return _dialogResult;
            }

            private set
            {
                SetProperty(ref _dialogResult, value);
            }
        }

        public bool IsLinkInvalid
        {
            get
            {
                return _isLinkInvalid;
            }

            set
            {
                SetProperty(ref _isLinkInvalid, value);
            }
        }

        public string URI
        {
            get
            {
                return _uri;
            }

            set
            {
                SetProperty(ref _uri, value);
            }
        }

        public ObservableCollection<string> URIHistoryList { get; private set; }

        public ICommand OkCommand
        {
            get
            {
                return _okCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand;
            }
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

        private void Ok()
        {
            // Action and the history are set before DialogResult, so they are already in place
            // when code reacts to DialogResult becoming true.
            ValidateLink();

            if (!IsLinkInvalid)
            {
                Action = CreateURIAction();
                AddToHistoryList();
                DialogResult = true;
            }
        }

        private void AddToHistoryList()
        {
            // New URIs go to the top and the whole list is saved again. Example: history [a, b]
            // with URI c becomes [c, a, b]. URI a leaves the list unchanged and does not move a to
            // the top.
            if (!URIHistoryList.Contains(URI) && !string.IsNullOrEmpty(URI))
            {
                URIHistoryList.Insert(0, URI);
                BookmarksSettings.URIHistoryList = URIHistoryList.ToList();
            }
        }

        private void ValidateLink()
        {
            // The flag is reset first, so a failure on an earlier attempt does not block this one.
            IsLinkInvalid = false;

            // Only null or empty text fails here; any other text passes. Failure shows a message
            // box and leaves the dialog open.
            if (string.IsNullOrEmpty(URI))
            {
                GaldeTix.Show(LocalizersRegistry.Localize("EditUrl_EmptyUrl"), LocalizersRegistry.Localize("BookmarkWebLinkDialogTitle"));
                IsLinkInvalid = true;
            }
        }

        private WebLinkActionViewModel CreateURIAction()
        {
            // The URI goes through AdjustUrlDefaultScheme before the URI action is created in the
            // active document.
            string uri = Utils.Utils.AdjustUrlDefaultScheme(URI);
            return new WebLinkActionViewModel(PDF.ActionURI.Create(_model.Document.Document, uri, false));
        }
    }
}
