/*
 * Find dialog that drives a DocumentView's search. A FindControlViewModel serves as its data
 * context, and changes to the model's text and match flags are pushed into the view's SearchedText
 * and SearchFlags as they happen. FindNext and FindPrev step through the view's
 * SearchResultsIterator, first recording the text in a recent-search list shared by every dialog
 * instance. Closing the dialog clears the view's SearchedText.
 */
using MiraLor;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.ComponentModel;
using PDF.Controls;
using Prism.Mvvm;
using static OfficeSuite.Localization.LocalizersRegistry;

namespace PDFApp
{
    /// <summary>
    /// Interaction logic for FindDialog.xaml
    /// </summary>
    public partial class FindDialog : DialogWindowBase, IFindControlAdapter
    {
        public event CanFindChanged CanFindChanged;

        public DocumentView DocumentView { get; protected set; }

        private FindControlViewModel mModel;

        /// <summary>
        /// Static, so recent searches outlive the dialog and are shared by all instances for the
        /// life of the process.
        /// </summary>
        static BindingList<string> mRecentSearches = new BindingList<string>();

        /// <summary>
        /// Always true, so this adapter never disables finding.
        /// </summary>
        public bool CanFind { get { return true; } }

        public FindDialog(DocumentView documentView)
        {
            InitializeComponent();

            DocumentView = documentView;

            mModel = new FindControlViewModel(this);
            mModel.FindTextItems = mRecentSearches;
            mModel.PropertyChanged += Model_PropertyChanged;

            DataContext = mModel;
        }

        void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three model properties are forwarded to the view; any other change is
            // ignored.
            if (e.PropertyName == FindControlViewModel.FindTextProperty)
            {
                DocumentView.SearchedText = mModel.FindText;
            }
            else if (e.PropertyName == FindControlViewModel.FlagMatchWholeWordsProperty)
            {
                SearchFlags flags = DocumentView.SearchFlags;
                // Clears the bit and sets it again only if checked, leaving the other flags
                // untouched. Example: MatchCase|MatchWholeWords with whole words unchecked becomes
                // MatchCase.
                flags &= (~SearchFlags.MatchWholeWords);
                if (mModel.FlagMatchWholeWords)
                    flags |= SearchFlags.MatchWholeWords;

                DocumentView.SearchFlags = flags;
            }
            else if (e.PropertyName == FindControlViewModel.FlagCaseSensitiveProperty)
            {
                SearchFlags flags = DocumentView.SearchFlags;
                flags &= (~SearchFlags.MatchCase);
                if (mModel.FlagCaseSensitive)
                    flags |= SearchFlags.MatchCase;

                DocumentView.SearchFlags = flags;
            }
        }

        public void CancelFind()
        {
            DocumentView.SearchResultsIterator.Cancel();
        }

        public async Task FindNext()
        {
            // The text is recorded before searching, even if the search then finds nothing or
            // fails.
            UpdateRecentSerches();
            try
            {
                bool found = await DocumentView.SearchResultsIterator.Next();
                // A false result means the iterator returned no match, and the localized
                // FindReplaceDialog_EOD text is passed to GaldeTix.Show.
                if (!found)
                {
                    GaldeTix.Show(Localize("FindReplaceDialog_EOD"));
                }
            }
            catch (Exception ex)
            {
                // A search cancelled by the user or replaced by another one is not an error.
                if (!(ex.GetBaseException() is OperationCanceledException))
                {
                    // Shows the innermost exception's message rather than that of any wrapper.
                    GaldeTix.Show(ex.GetBaseException().Message);
                }
            }
        }

        public async Task FindPrev()
        {
            UpdateRecentSerches();
            try
            {
                var found = await DocumentView.SearchResultsIterator.Previous();
                if (!found)
                {
                    GaldeTix.Show(Localize("FindReplaceDialog_EOD"));
                }
            }
            catch (Exception ex)
            {
                // A search cancelled by the user or replaced by another one is not an error.
                if (!(ex.GetBaseException() is OperationCanceledException))
                {
                    GaldeTix.Show(ex.GetBaseException().Message);
                }
            }
        }

        void UpdateRecentSerches()
        {
            string findText = mModel.FindText;
            foreach (string text in mModel.FindTextItems)
            {
                // CompareTo compares using the current culture. When an equal entry exists, the
                // list is left unchanged, including its order.
                if (text.CompareTo(findText) == 0)
                    return;
            }
            // New text goes to the top, so the latest distinct search comes first; the list is
            // never trimmed.
            mModel.FindTextItems.Insert(0, findText);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // Runs after the base handler and clears the search text that Model_PropertyChanged
            // pushed into the view.
            DocumentView.SearchedText = null;
        }

        private void FindControl_CloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
