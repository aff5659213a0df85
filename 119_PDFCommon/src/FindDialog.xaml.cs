/*
 * A find window that drives text search in a DocumentView through a find view model. Edits to the
 * model's search text and match options arrive through PropertyChanged and are copied onto the
 * view's SearchedText and SearchFlags. FindNext and FindPrev step the view's search results
 * iterator. When no further match turns up, the dialog either reports the end of the document or
 * offers text recognition and searches again. Searched strings go into a static history list
 * shared by every dialog instance.
 */
using MiraLor;
using MiraLor.Utils;
using Microsoft.Win32;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Localization;
using PDF.Controls;
using static PDFCommon.PDFCommands;
using PDFCommon.DialogServices;
using PDFCommon.Settings;
using PDFCommon.Utils;
using Prism.Mvvm;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MiraLor.Utils.Analytics;
using CommonServiceLocator;

namespace PDFCommon
{
    public partial class FindDialog : QuareFen.Wpf.Dialogs.DialogWindow, IFindControlAdapter
    {
        private FindControlViewModel mModel;

        public event CanFindChanged CanFindChanged;

        public PDF.Controls.DocumentView DocumentView { get; protected set; }

        public bool CanFind
        {
            get
            {
                return true;
            }
        }

        public FindDialog(PDF.Controls.DocumentView documentView)
        {
            this.InitializeComponent();
            DocumentView = documentView;

            // The model calls back through this dialog as its adapter and shares the static
            // history list.
            mModel = new MiraLor.FindControlViewModel(this as IFindControlAdapter);
            mModel.FindTextItems = mRecentSearches;
            mModel.PropertyChanged += Model_PropertyChanged;
            this.DataContext = mModel;
        }

        void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == FindControlViewModel.FindTextProperty)
            {
                DocumentView.SearchedText = mModel.FindText;
            }
            else if (e.PropertyName == FindControlViewModel.FlagMatchWholeWordsProperty)
            {
                var flags = DocumentView.SearchFlags;

                // Only the whole-word bit is cleared and then set from the model, so other flags
                // survive; MatchCase|MatchWholeWord with the option off becomes MatchCase.
                flags &= (~PDF.Controls.SearchFlags.MatchWholeWord);

                if (mModel.FlagMatchWholeWords)
                    flags |= PDF.Controls.SearchFlags.MatchWholeWord;

                DocumentView.SearchFlags = flags;
            }
            else if (e.PropertyName == FindControlViewModel.FlagCaseSensitiveProperty)
            {
                var flags = DocumentView.SearchFlags;

                flags &= (~PDF.Controls.SearchFlags.MatchCase);

                if (mModel.FlagCaseSensitive)
                    flags |= PDF.Controls.SearchFlags.MatchCase;

                DocumentView.SearchFlags = flags;
            }
        }

        /// <summary>
        /// Static, so the history outlives each dialog and is shared between them.
        /// </summary>
        static BindingList<string> mRecentSearches = new BindingList<string>();

        public void CancelFind()
        {
            DocumentView.SearchResultsIterator.Cancel();
        }

        public async Task FindNext()
        {
            // The text is recorded before searching, even if the search then fails.
            UpdateRecentSerches();
            try
            {
                if (!await DocumentView.SearchResultsIterator.Next())
                {
                    ShowNotFoundDialog();
                }
            }
            catch (Exception ex)
            {
                //probably trying to find next after cancel, nothing bad happened, so lets not crash
                if (!(ex.GetBaseException() is OperationCanceledException))
                {
                    GaldeTix.Show(ex.GetBaseException().Message, this.Title);
                }
            }
        }

        void ShowNotFoundDialog()
        {
            // The recognition offer needs three things: the iterator found no text at all,
            // recognition is available, and the command can run for the main window. Otherwise the
            // end-of-document message is shown.
            if ((!DocumentView.SearchResultsIterator.AnyTextFound) && OCRVisibleHelper.OCRAvailable
                && RecognizeText.CanExecute("find_dialog", PDFApplication.MainWindow))
            {
                PdfDialogService dialogService = new PdfDialogService();
                var userResult = dialogService.ShowFindOCRQuestionDialog();
                // true, false and null answers map to perform_ocr, cancel and close for analytics.
                var resultAction = userResult == true ? "perform_ocr" : userResult == false ? "cancel" : "close";
                ServiceLocator.Current.GetInstance<IGA4Analytics>().TrackFindMakeSearchableLaunch(resultAction);

                if (userResult == true)
                {
                    RecognizeText.Execute("find_dialog", PDFApplication.MainWindow);
                    // Clearing then restoring the search text assigns it anew after recognition
                    // rather than leaving the old value in place.
                    DocumentView.SearchedText = null;
                    DocumentView.SearchedText = mModel.FindText;
                }
            }
            else
            {
                GaldeTix.Show(LocalizersRegistry.Localize("FindReplaceDialog_EOD"), this.Title);
            }
        }

        public async Task FindPrev()
        {
            UpdateRecentSerches();

            try
            {
                if (!await DocumentView.SearchResultsIterator.Previous())
                {
                    ShowNotFoundDialog();
                }
            }
            catch (Exception ex)
            {
                //probably trying to find next after cancel, nothing bad happened, so lets not crash
                if (!(ex.GetBaseException() is OperationCanceledException))
                {
                    GaldeTix.Show(ex.GetBaseException().Message, this.Title);
                }
            }
        }

        void UpdateRecentSerches()
        {
            string ft = mModel.FindText;

            // Exact match by CompareTo, which is culture-sensitive; new text goes to the front and
            // the list is never trimmed. With history b, a: searching a changes nothing, searching
            // c gives c, b, a.
            foreach (string s in mModel.FindTextItems)
            {
                if (s.CompareTo(ft) == 0)
                    return;
            }

            mModel.FindTextItems.Insert(0, ft);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            DocumentView.SearchedText = null;
        }

        private void FindControl_CloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
