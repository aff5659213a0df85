/*
 * Shows the actions attached to a PDF bookmark as an editable list for a WPF view and keeps that
 * list in step with an ActionSequence built over the document. The constructor expands the
 * incoming action into the sequence and wraps each entry in a view model chosen by its type. The
 * add, edit and delete commands then change the visible collection and the sequence at the same
 * position, and raise Changed after each committed change. The commands depend on item i of
 * BookmarkActions matching entry i of the sequence.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using PDF;
using PDF.FileFormat.Catalog;
using PDFCommon.Bookmarks.Dialogs;
using PDFCommon.Bookmarks.Models;
using PDFCommon.Utils;
using Prism.Commands;
using Prism.Mvvm;

namespace PDFCommon.Bookmarks.ViewModels
{
    public class ActionsControlViewModel : BindableBase
    {
        /// <summary>
        /// The action kinds a user can add, which ActionsList exposes for a picker. Inside this
        /// class the name Action means this enum, so the PDF action type has to be written as
        /// PDF.Action.
        /// </summary>
        public enum Action
        {
            GoToAPage,
            OpenWebLink,
        }

        private Document _document;

        private PDF.Action _action;
        /// <summary>
        /// Stays null when the bookmark had no action, until AddToSequence creates it on the first
        /// add.
        /// </summary>
        private ActionSequence _actionSequence;
        public ActionSequence ActionSequence
        {
            get
            {
                return _actionSequence;
            }
        }
        private Action _selectedAction;

        private DelegateCommand _addActionCommand;
        private DelegateCommand<IActionViewModel<PDF.Action>> _deleteActionCommand;
        private DelegateCommand<IActionViewModel<PDF.Action>> _editActionCommand;

        public ActionsControlViewModel(PDF.Action action, Document document)
        {
            _action = action;
            _document = document;
            // Read only here, so a later change to the setting does not affect an open instance.
            UseLogicalPages = SettingsHelper.UseLogicalPageNumbers;

            // Runs before LoadActions, so the command properties are set before the view sees the
            // first list.
            InitCommands();

            LoadActions();
        }

        public IEnumerable<Action> ActionsList
        {
            get { return Enum.GetValues(typeof(Action)).Cast<Action>(); }
        }

        public Action SelectedActionType
        {
            get { return _selectedAction; }
            set { SetProperty(ref _selectedAction, value); }
        }

        public event EventHandler Changed;

        public ObservableCollection<IActionViewModel<PDF.Action>> BookmarkActions { get; private set; }

        public System.Windows.Input.ICommand AddActionCommand
        {
            get { return _addActionCommand; }
        }

        public System.Windows.Input.ICommand DeleteActionCommand
        {
            get { return _deleteActionCommand; }
        }

        public System.Windows.Input.ICommand EditActionCommand
        {
            get { return _editActionCommand; }
        }

        public bool UseLogicalPages { get; private set; }

        private void InitCommands()
        {
            _addActionCommand = new DelegateCommand(AddAction);
            _deleteActionCommand = new DelegateCommand<IActionViewModel<PDF.Action>>(DeleteAction);
            _editActionCommand = new DelegateCommand<IActionViewModel<PDF.Action>>(EditAction);
        }

        private void EditAction(IActionViewModel<PDF.Action> actionViewModel)
        {
            // A false result leaves the sequence untouched and raises no event. On true the entry
            // is replaced by removing and then inserting at the same index; for example, editing
            // the second item rewrites sequence entry 1. The collection keeps the same view model
            // object.
            if (actionViewModel.TryEdit())
            {
                int actionIndex = BookmarkActions.IndexOf(actionViewModel);
                _actionSequence.RemoveAction(actionIndex);
                _actionSequence.InsertAction(actionIndex, actionViewModel.PdfAction);

                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        private void DeleteAction(IActionViewModel<PDF.Action> actionToDelete)
        {
            // The index is taken before the item leaves the collection, because IndexOf would
            // return -1 afterwards.
            int actionIndex = BookmarkActions.IndexOf(actionToDelete);
            _actionSequence.RemoveAction(actionIndex);

            BookmarkActions.Remove(actionToDelete);

            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void AddAction()
        {
            switch (SelectedActionType)
            {
                case Action.GoToAPage:
                    // New go-to actions start with the zoom set to PageZoom.Inherited.
                    CreateGoToActionViewModel createGoToActionViewModel = new CreateGoToActionViewModel(UseLogicalPages, PageZoom.Inherited);
                    CreateGoToActionDialog goToActionDialog = new CreateGoToActionDialog() { DataContext = createGoToActionViewModel };
                    // ShowDialog returns a nullable bool, so cancel and close both count as no
                    // change.
                    if (goToActionDialog.ShowDialog() == true)
                    {
                        BookmarkActions.Add(createGoToActionViewModel.Action);
                        AddToSequence(createGoToActionViewModel.Action.PdfAction);
                        Changed?.Invoke(this, EventArgs.Empty);
                    }
                    break;
                case Action.OpenWebLink:
                    CreateWebLinkActionViewModel createWebLinkActionViewModel = new CreateWebLinkActionViewModel();
                    CreateWebLinkActionDialog webLinkActionDialog = new CreateWebLinkActionDialog() { DataContext = createWebLinkActionViewModel };
                    if (webLinkActionDialog.ShowDialog() == true)
                    {
                        BookmarkActions.Add(createWebLinkActionViewModel.Action);
                        AddToSequence(createWebLinkActionViewModel.Action.PdfAction);
                        Changed?.Invoke(this, EventArgs.Empty);
                    }
                    break;
                default:
                    // Reached only if SelectedActionType holds a value that is not one of the
                    // enum's two members.
                    throw new ArgumentException(string.Format("Not suported value:{0}", SelectedActionType));
            }
        }

        private void AddToSequence(PDF.Action pdfAction)
        {
            // The first action added seeds a new sequence. Later actions are appended, matching
            // the Add to the end of BookmarkActions just before.
            if (_actionSequence == null)
            {
                _actionSequence = new ActionSequence(_document, pdfAction);
            }
            else
            {
                _actionSequence.AddAction(pdfAction);
            }
        }

        private void LoadActions()
        {
            // Created even when there is no action, so the view binds to an empty list rather than
            // null.
            BookmarkActions = new ObservableCollection<IActionViewModel<PDF.Action>>();
            if (_action != null)
            {
                _actionSequence = new ActionSequence(_document, _action);
                // Walks the entries in order, so view model i wraps sequence entry i.
                for (int i = 0; i < _actionSequence.Count(); i++)
                {
                    PDF.Action actionItem = _actionSequence.GetAction(i);
                    if (actionItem is ActionGoTo)
                    {
                        BookmarkActions.Add(new GoToActionViewModel((ActionGoTo)actionItem, UseLogicalPages, _document));
                    }
                    else if (actionItem is ActionURI)
                    {
                        BookmarkActions.Add(new WebLinkActionViewModel((ActionURI)actionItem));
                    }
                    else
                    {
                        //found not supported action
                        //unlikely this to happen since we allow only adding goto and web link actions
                        BookmarkActions.Add(new UnsupportedActionViewModel(actionItem));
                    }
                }
            }
        }
    }
}
