/*
 * Backs the bookmark actions dialog. It loads the bookmark's action sequence and shows its go-to
 * and URI actions as editable rows. BookmarkActions holds the rows, while _actionSequence holds
 * every action, including kinds that have no row. Add, edit and delete update both, and
 * ToSequenceIndex turns a row position into a sequence position. Nothing is written to the
 * bookmark until Ok calls SetActionSequence; Ok and Cancel report the outcome through
 * DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using Prism.Mvvm;

namespace PDFApp.Bookmarks.ViewModels
{
    public class BookmarkActionsViewModel : BindableBase
    {
        /// <summary>
        /// The choices offered in ActionsList; AddAction throws for any value other than these two.
        /// </summary>
        public enum Action
        {
            GoToAPage,
            OpenWebLink
        }

        private PDF.Outline.Item _bookmarkItem;
        private PDF.Document _document;
        private Action _selectedAction;
        private DelegateCommand _addActionCommand;
        private DelegateCommand _okCommand;
        private DelegateCommand _cancelCommand;
        private DelegateCommand<IActionViewModel<PDF.Action>> _deleteActionCommand;
        private bool? _dialogResult;
        private DelegateCommand<IActionViewModel<PDF.Action>> _editActionCommand;

        /// <summary>
        /// Stays null when the bookmark had no action, until AddToSequence creates it with the
        /// first added action.
        /// </summary>
        private PDF.ActionSequence _actionSequence;

        public BookmarkActionsViewModel(PDF.Outline.Item bookmarkItem, PDF.Document document)
        {
            _bookmarkItem = bookmarkItem;
            _document = document;
            // When the setting yields null, logical page labels are used.
            UseLogicalPages = (bool?)MiraLor.RenriNia.Settings.PDF.IsUseLogicalPageNumbers ?? true;
            InitCommnads();
            // Commands must exist before the view binds, and LoadActions must run before any row
            // index is mapped.
            LoadActions();
        }

        /// <summary>
        /// Enumerates the Action values in declaration order: GoToAPage, then OpenWebLink.
        /// </summary>
        public IEnumerable<Action> ActionsList
        {
            get
            {
                return Enum.GetValues(typeof(Action)).Cast<Action>();
            }
        }

        public Action SelectedAction
        {
            get { return _selectedAction; }
            set { SetProperty(ref _selectedAction, value); }
        }

        public ObservableCollection<IActionViewModel<PDF.Action>> BookmarkActions { get; private set; }

        public System.Windows.Input.ICommand AddActionCommand
        {
            get { return _addActionCommand; }
        }

        public System.Windows.Input.ICommand OkCommand
        {
            get { return _okCommand; }
        }

        public System.Windows.Input.ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }

        public System.Windows.Input.ICommand DeleteActionCommand
        {
            get { return _deleteActionCommand; }
        }

        public System.Windows.Input.ICommand EditActionCommand
        {
            get { return _editActionCommand; }
        }

        /// <summary>
        /// Set only by Ok (true) or Cancel (false); it stays null while the dialog is open.
        /// </summary>
        public bool? DialogResult
        {
            get { return _dialogResult; }
            private set { SetProperty(ref _dialogResult, value); }
        }

        public bool UseLogicalPages { get; private set; }

        private void InitCommnads()
        {
            _addActionCommand = new DelegateCommand(AddAction);
            _okCommand = new DelegateCommand(Ok);
            _cancelCommand = new DelegateCommand(Cancel);
            _deleteActionCommand = new DelegateCommand<IActionViewModel<PDF.Action>>(DeleteAction);
            _editActionCommand = new DelegateCommand<IActionViewModel<PDF.Action>>(EditAction);
        }

        /// <summary>
        /// BookmarkActions lists only GoTo and URI actions, so the row index is mapped to its
        /// position in _actionSequence before the edited action is swapped there.
        /// </summary>
        private void EditAction(IActionViewModel<PDF.Action> actionViewModel)
        {
            if (actionViewModel.TryEdit())
            {
                var index = ToSequenceIndex(BookmarkActions.IndexOf(actionViewModel));
                _actionSequence.RemoveAction(index);
                _actionSequence.InsertAction(index, actionViewModel.PdfAction);
            }
        }

        /// <summary>
        /// The sequence index is found before the row is removed, because ToSequenceIndex counts on
        /// the row list as it stands before the change.
        /// </summary>
        private void DeleteAction(IActionViewModel<PDF.Action> actionToDelete)
        {
            var index = ToSequenceIndex(BookmarkActions.IndexOf(actionToDelete));
            _actionSequence.RemoveAction(index);
            BookmarkActions.Remove(actionToDelete);
        }

        /// <summary>
        /// Walks the sequence and counts only go-to and URI actions, which are the kinds that have
        /// rows. It returns the position of the counted action numbered listIndex. For example,
        /// with the sequence [GoTo, JavaScript, URI] and listIndex 1, the GoTo action lowers
        /// listIndex to 0. The JavaScript action is skipped without a decrement, because &amp;&amp;
        /// short-circuits. The URI action then matches, so the result is 2.
        /// </summary>
        private int ToSequenceIndex(int listIndex)
        {
            for (int i = 0; i < _actionSequence.Count(); i++)
            {
                var action = _actionSequence.GetAction(i);
                if ((action is PDF.ActionGoTo || action is PDF.ActionURI) && listIndex-- == 0)
                {
                    return i;
                }
            }
            // Reached when listIndex is negative or larger than the number of counted actions.
            return -1;
        }

        private void Cancel()
        {
            // Only sets the result; the bookmark item itself is written only in Ok.
            DialogResult = false;
        }

        private void Ok()
        {
            // Hands the whole sequence, including actions that have no row, back to the bookmark
            // item.
            _bookmarkItem.SetActionSequence(_actionSequence);
            DialogResult = true;
        }

        /// <summary>
        /// Opens the matching creation dialog modally. A row is added only when the dialog returns
        /// true, and its action is appended to the end of the sequence. This keeps the row order
        /// the same as the order of counted actions in the sequence.
        /// </summary>
        private void AddAction()
        {
            switch (SelectedAction)
            {
                case Action.GoToAPage:
                    {
                        // A new go-to action starts with Inherited zoom, so the Custom choice is
                        // left out of its zoom list.
                        var goToAction = new CreateGoToActionViewModel(UseLogicalPages, PageZoom.Inherited);
                        bool? res = new Dialogs.CreateGoToActionDialog() { DataContext = goToAction }.ShowDialog();

                        if (res == true)
                        {
                            BookmarkActions.Add(goToAction.Action);
                            AddToSequence(goToAction.Action.PdfAction);
                        }
                    }
                    break;
                case Action.OpenWebLink:
                    {
                        var createWebLinkAction = new CreateWebLinkActionViewModel();
                        bool? res = new Dialogs.CreateWebLinkActionDialog() { DataContext = createWebLinkAction }.ShowDialog();

                        if (res == true)
                        {
                            BookmarkActions.Add(createWebLinkAction.Action);
                            AddToSequence(createWebLinkAction.Action.PdfAction);
                        }
                    }
                    break;
                default:
                    throw new System.ArgumentException(string.Format("Not suported value:{0}", SelectedAction));
            }
        }

        /// <summary>
        /// Creates the sequence from the first action when the bookmark had none; otherwise appends
        /// the action.
        /// </summary>
        private void AddToSequence(PDF.Action pdfAction)
        {
            if (_actionSequence == null)
            {
                _actionSequence = new PDF.ActionSequence(pdfAction);
            }
            else
            {
                _actionSequence.AddAction(pdfAction);
            }
        }

        /// <summary>
        /// Always creates the row collection, even when it stays empty. Only go-to and URI actions
        /// get rows; any other action kind stays in the sequence without a row.
        /// </summary>
        private void LoadActions()
        {
            BookmarkActions = new ObservableCollection<IActionViewModel<PDF.Action>>();

            if (_bookmarkItem.Action != null)
            {
                _actionSequence = new PDF.ActionSequence(_bookmarkItem.Action);

                for (int i = 0; i < _actionSequence.Count(); i++)
                {
                    var action = _actionSequence.GetAction(i);

                    if (action is PDF.ActionGoTo)
                    {
                        BookmarkActions.Add(new GoToActionViewModel((PDF.ActionGoTo)action, UseLogicalPages, _document));
                    }
                    else if (action is PDF.ActionURI)
                    {
                        BookmarkActions.Add(new WebLinkActionViewModel((PDF.ActionURI)action));
                    }
                }
            }
        }
    }
}
