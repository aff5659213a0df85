/*
 * Holds the search box text and passes searches on to the shared global Search command. Setting
 * SearchText only updates the text and HasSearchText. SearchCommand runs the global search unless
 * the text matches the last one searched, and ClearCommand resets the text to null.
 */
namespace GalreRex.Mail.Wpf.ViewModels
{
    using GalreRex.Mail.Wpf.Core;
    using GalreRex.Mail.Wpf.Extensions;
    using Prism.Commands;
    using System.Windows.Input;

    public class SearchBarViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private readonly IGlobalCommands globalCommands;

        private string lastSearchText;

        private string searchText;

        public SearchBarViewModel(IMessageBroker messageBroker, IGlobalCommands globalCommands)
        {
            this.searchText = string.Empty;
            this.globalCommands = globalCommands;
            this.MessengerInstance = messageBroker;
            this.ClearCommand = new DelegateCommand(this.Clear);
            this.SearchCommand = new DelegateCommand(this.Search);
        }

        public string SearchText
        {
            get
            {
                return this.searchText;
            }
            set
            {
                if (this.searchText != value)
                {
                    this.searchText = value;
                    this.RaisePropertyChanged("SearchText");
                    // HasSearchText is computed from SearchText, so its change must be announced
                    // here for bindings to refresh.
                    this.RaisePropertyChanged("HasSearchText");
                }
            }
        }

        public bool HasSearchText { get { return !string.IsNullOrWhiteSpace(this.SearchText); } }

        public ICommand ClearCommand { get; private set; }

        public ICommand SearchCommand { get; private set; }

        private void Clear()
        {
            SearchText = null;
        }

        private void Search()
        {
            // Skips a repeat of the previous search: searching "inbox" twice runs the global
            // command once.
            if (lastSearchText != SearchText && this.globalCommands.Search.CanExecute(SearchText))
            {
                this.globalCommands.Search.Execute(SearchText);
            }

            // Recorded even when CanExecute refused, so the same text is not retried until it
            // changes.
            this.lastSearchText = SearchText;
        }
    }
}
