/*
 * Drives a search box: Text holds what the user types, and Search copies it into SearchText
 * between the SearchExecuting and SearchExecuted events and records it as a suggestion. Changes to
 * Text are throttled for 100 ms, then copied to InputText and used to rebuild SearchSuggestions
 * from past searches, ranked by SuggestionsComparer, plus keyword suggestions supplied by the
 * derived class. Derived classes build filter queries through TryBuildQuery and can use
 * GenerateQueryFromFieldWords to turn words into field terms. Account events, held through weak
 * references, add or remove the all-accounts search type as the account count rises above one or
 * falls back to one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using QuareFen;
using QuareFen.Core;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Mail.QueryLanguage;
using OfficeSuite.Mail.QueryLanguage.Mail;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using Prism.Commands;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels
{
    public abstract class SearchBarViewModel : BindableBase
    {
        /// <summary>
        /// Orders (suggestion, position) pairs: entries starting with the input, ignoring case,
        /// come first, and within each group lower service positions come first. Example with input
        /// "jo" and ("john",2), ("bob jo",0), ("joe",1): joe, john, bob jo.
        /// </summary>
        private class SuggestionsComparer : IComparer<KeyValuePair<string, int>>
        {
            private readonly string input;

            public SuggestionsComparer(string input)
            {
                // Every string starts with the empty string, so with null or empty input only
                // positions decide the order.
                this.input = input ?? string.Empty;
            }

            public int Compare(KeyValuePair<string, int> x, KeyValuePair<string, int> y)
            {
                if (x.Key.StartsWith(this.input, StringComparison.InvariantCultureIgnoreCase)
                    && !y.Key.StartsWith(this.input, StringComparison.InvariantCultureIgnoreCase))
                {
                    return -1;
                }

                if (!x.Key.StartsWith(this.input, StringComparison.InvariantCultureIgnoreCase) 
                    && y.Key.StartsWith(this.input, StringComparison.InvariantCultureIgnoreCase))
                {
                    return 1;
                }

                // Positions come from Select's index and are distinct within one call, so the
                // final name comparison is reached only when an entry is compared with itself.
                if (x.Value != y.Value)
                {
                    if (x.Value >= y.Value)
                    {
                        return 1;
                    }

                    return -1;
                }

                return string.Compare(x.Key, y.Key, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        private string text;
        private string searchText;
        private string inputText;
        private ObservableCollection<SearchType> searchTypes;
        private SearchType searchType;
        private readonly IApplication application;
        private readonly ISearchSuggestionsService searchSuggestionsService;

        public event EventHandler<EventArgs> SearchExecuting;
        public event EventHandler<EventArgs> SearchExecuted;
        public event EventHandler<EventArgs> SearchCleared;


        /// <summary>
        /// The constructor reads this while it is still Start, so a derived class that changes it
        /// later affects Clear, ClearFilters and account removal, but not the initial SearchType.
        /// </summary>
        public SearchType DefaultSearchType { get; set; } = SearchType.Start;

        public InteractionRequest ResetSearch { get; } = new InteractionRequest();

        private ObservableCollection<SuggestionViewModelBase> searchSuggestions =
            new ObservableCollection<SuggestionViewModelBase>();

        public SearchBarViewModel(IApplication application, ISearchSuggestionsService searchSuggestionsService)
        {
            this.text = null;

            this.ClearCommand = new DelegateCommand(Clear);
            this.SearchCommand = new DelegateCommand(Search);
            this.PredefinedSearchCommand = new DelegateCommand<string>(this.ExecutePredefinedSearch);
            this.ClearFiltersCommand = new DelegateCommand(ClearFilters);
            this.SearchWithFiltersCommand = new DelegateCommand(SearchWithFilters);

            // The weak event manager keeps the application's events from holding this view model
            // alive, so no unsubscription is needed.
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IApplication.AccountAdded), this.Application_AccountAdded);
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IApplication.AccountRemoved), this.Application_AccountRemoved);

            this.SearchType = this.DefaultSearchType;

            this.application = application;
            this.searchSuggestionsService = searchSuggestionsService;
            
            
            //subscribe to autocomplete
            Observable.FromEventPattern<System.ComponentModel.PropertyChangedEventHandler, System.ComponentModel.PropertyChangedEventArgs>(
                h => PropertyChanged += h,
                h => PropertyChanged -= h)
                .Where(ev => ev.EventArgs.PropertyName == nameof(Text))
                .Throttle(TimeSpan.FromMilliseconds(100))
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(evnt =>
                {
                    // Runs on the synchronization context captured at construction, once Text has
                    // been stable for 100 ms; typing "a", "ab" and "abc" within that window
                    // triggers a single reload for "abc".
                    InputText = Text;
                    LoadSuggestions(Text);
                });
            // Initial load with Text still null, so no keyword suggestions are built.
            LoadSuggestions(Text);
        }

        public ObservableCollection<SuggestionViewModelBase> SearchSuggestions
        {
            get { return this.searchSuggestions; }
            set { this.SetProperty(ref this.searchSuggestions, value); }
        }

        private void Application_AccountAdded(object sender, AccountEventArgs e)
        {
            // Expects SearchTypes to be assigned by then; AllAccounts is added when a second
            // account appears and is not duplicated by later additions.
            if (this.application.UserAccounts.Count() > 1 && !this.SearchTypes.Contains(SearchType.AllAccounts))
            {
                this.SearchTypes.Add(SearchType.AllAccounts);
            }
        }

        private void Application_AccountRemoved(object sender, AccountEventArgs e)
        {
            if (this.application.UserAccounts.Count() == 1 && this.SearchTypes.Contains(SearchType.AllAccounts))
            {
                // Moves the selection off AllAccounts before removing it, so SearchType never
                // names a type missing from the list.
                this.SearchType = this.SearchType == SearchType.AllAccounts ? this.DefaultSearchType : this.SearchType;
                this.SearchTypes.Remove(SearchType.AllAccounts);
            }
        }

        /// <summary>
        /// Setting Text triggers the throttled suggestion reload; SearchText changes only when a
        /// search runs.
        /// </summary>
        public string Text
        {
            get { return this.text; }
            set
            {
                if (this.text != value)
                {
                    this.text = value;
                    this.RaisePropertyChanged("Text");
                }
            }
        }

        public string SearchText
        {
            get { return this.searchText; }
            set
            {
                if (this.searchText != value)
                {
                    this.searchText = value;
                    this.RaisePropertyChanged("SearchText");
                }
            }
        }

        public string InputText
        {
            get { return this.inputText; }
            set { this.SetProperty(ref this.inputText, value); }
        }

        public ICommand ClearCommand { get; private set; }

        public ICommand SearchCommand { get; private set; }

        public ICommand PredefinedSearchCommand { get; private set; }
        
        private void ExecutePredefinedSearch(string searchSuggestion)
        {
            this.Text = searchSuggestion;
            this.Search();
        }

        /// <summary>
        /// Leaves SearchText unchanged; setting Text to null also schedules a suggestion reload.
        /// </summary>
        public void Clear()
        {
            this.SearchType = this.DefaultSearchType;
            this.Text = null;
            this.ResetSearch?.RaiseAsync().Forget(ErrorHandler.DoNothing);
            SearchCleared?.Invoke(this, EventArgs.Empty);
        }

        private void Search()
        {
            // A null or empty Text clears the search.
            if (string.IsNullOrEmpty(this.Text))
            {
                this.Clear();
            }
            else
            {
                // SearchExecuting handlers still see the previous SearchText and SearchExecuted
                // handlers the new one; only after both is the text stored as a suggestion.
                this.SearchExecuting?.Invoke(this, new EventArgs());

                this.SearchText = this.Text;

                this.SearchExecuted?.Invoke(this, new EventArgs());
                searchSuggestionsService.AddSuggestion(searchText);
            }
        }

        /// <summary>
        /// For searches started from code: it raises only SearchExecuted, records no suggestion and
        /// skips the empty check, so an empty searchText still counts as a search.
        /// </summary>
        public void Search(string searchText, SearchType searchType)
        {
            this.SearchText = searchText;
            this.Text = searchText;
            this.SearchType = searchType;
            this.SearchExecuted?.Invoke(this, new EventArgs());
        }

        public ObservableCollection<SearchType> SearchTypes
        {
            get { return this.searchTypes; }
            set { this.SetProperty(ref this.searchTypes, value); }
        }
        
        public SearchType SearchType
        {
            get { return this.searchType; }
            set
            {
                if (this.searchType != value)
                {
                    this.searchType = value;
                    this.RaisePropertyChanged("SearchType");
                }
            }
        }

        public ICommand SearchWithFiltersCommand { get; }
        public ICommand ClearFiltersCommand { get; }
        
        private void SearchWithFilters()
        {
            ExecuteSearchWithFilters();
        }

        private void ClearFilters()
        {
            this.SearchType = this.DefaultSearchType;
            this.ClearAdvancedSearchFilters(); 
        }

        public abstract void ClearAdvancedSearchFilters();
        public abstract void PopulateAdvancedSearchFilters();
        /// <summary>
        /// A false result makes ExecuteSearchWithFilters set Text to empty, which Search turns into
        /// Clear.
        /// </summary>
        protected abstract bool TryBuildQuery(out string queryString);

        private void ExecuteSearchWithFilters()
        {
            if (this.TryBuildQuery(out string queryString))
            {
                this.Text = queryString;
            }
            else
            {
                this.Text = string.Empty;
            }

            this.Search();
        }

        /// <summary>
        /// Joins field terms with AND. Words come from the parser's keywords when it reports no
        /// errors; otherwise the input is split on whitespace and empty pieces are dropped. On that
        /// fallback path, field "subject" and input "budget  report" give "subject:budget AND
        /// subject:report". Field "ANY", matched case-sensitively, gives "budget AND report". No
        /// words give an empty string.
        /// </summary>
        protected string GenerateQueryFromFieldWords(string input, string field)
        {
            List<string> words = new List<string>();

            var visitor = new SqlQueryVisitor();
            SqlQueryVisitorResult queryWords = visitor.Visit(input);

            if (!queryWords.Errors.Any())
            {
                words.AddRange(queryWords.Metadata.GetKeywords());
            }
            else
            {
                var keywords = Regex.Split(input, @"\s");
                words.AddRange(keywords.Where(x => !string.IsNullOrEmpty(x)));
            }

            
            string queryString;
            if (field != "ANY")
            {
                queryString = string.Join(" AND ", words.Select(x => $"{field}:{x}"));
            }
            else
            {
                queryString = string.Join(" AND ", words);
            }

            return queryString;
        }
        /// <summary>
        /// Called only for non-empty input that parses as a from: value.
        /// </summary>
        protected abstract SuggestionViewModel[] GetKeywordSuggestions(string input);
        /// <summary>
        /// Rebuilds SearchSuggestions in place: past searches ordered by SuggestionsComparer, then
        /// a separator when both groups are non-empty, then keyword suggestions.
        /// </summary>
        private void LoadSuggestions(string input)
        {
            IEnumerable<SuggestionViewModelBase> textSugestions = searchSuggestionsService.GetSuggestions(input)
                .Select((x, pos) => new KeyValuePair<string, int>(x, pos))
                .OrderBy(x => x, new SuggestionsComparer(input)).Select(x => x.Key)
                .Select(x => new SuggestionViewModel(x, input));

            List<SuggestionViewModelBase> keywordSuggestions = new List<SuggestionViewModelBase>();
            // generate suggestions only for valid input
            if (!string.IsNullOrEmpty(input))
            {
                var visitor = new SqlQueryVisitor();
                // Wraps the input as a from: term to check that it parses as a field value; any
                // parse error skips keyword suggestions.
                SqlQueryVisitorResult queryWords = visitor.Visit($"from: {input}");
                if (!queryWords.Errors.Any())
                {
                    SuggestionViewModel[] specialKeywordSuggestions = GetKeywordSuggestions(input);
                    keywordSuggestions.AddRange(specialKeywordSuggestions);
                }
            }
            if (textSugestions.Any() && keywordSuggestions.Any())
            {
                textSugestions = textSugestions.Union(new List<SuggestionViewModelBase>
                {
                    new SuggestionSeparatorViewModel()
                });
            }

            SearchSuggestions.Clear();
            // Union yields the first sequence in order before the new items of the second, which
            // keeps the text, separator and keyword order.
            SearchSuggestions.AddRange(textSugestions.Union(keywordSuggestions));
        }
    }
}
