/*
 * Backs the list of actions attached to one bookmark. It unpacks the starting action into an
 * ActionSequence and a parallel BookmarkActions collection of per-type view models, then keeps
 * both in step as actions are added, edited or deleted. Add opens a modal create dialog chosen by
 * SelectedActionType; edit and delete work by position, so an entry's index in the collection must
 * match its index in the sequence. Each completed change raises Changed, and the finished sequence
 * is read back through ActionSequence.
 */
using MiraLor;
using OfficeSuite.Localization;
using PDFCommon.Utils;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using ActionGoTo = PDF.ActionGoTo;
using DelegateCommand = Prism.Commands.DelegateCommand;
using ActionURI = PDF.ActionURI;
using ActionSequence = PDF.ActionSequence;

using Document = PDF.Document;

namespace PDFCommon.Bookmarks.ViewModels
{
    public class ActionsControlViewModel : BindableBase
    {
        #region Types

        public enum Action
        {
            GoToAPage,
            OpenWebLink,
        }

        #endregion

        #region Private Fields

        private Document _document;
        private PDF.Action _action;
        private Action _selectedAction;
        private DelegateCommand _addActionCommand;
        private DelegateCommand<IActionViewModel<PDF.Action>> _deleteActionCommand;
        private DelegateCommand<IActionViewModel<PDF.Action>> _editActionCommand;
        private bool? _dialogResult;
        /// <summary>
        /// Null until there is at least one action; LoadActions creates it from an existing action,
        /// or AddToSequence creates it on the first add.
        /// </summary>
        private ActionSequence _actionSequence;

        #endregion

        #region Public Properties
        public ActionSequence ActionSequence
        {
            get { return _actionSequence; }
        }


        public ActionsControlViewModel(PDF.Action action, Document document)
        {
            _action = action;
            _document = document;
            // Read once here and passed to every go-to view model and go-to create dialog this
            // instance builds, so they all use the same page numbering mode.
            UseLogicalPages = SettingsHelper.UseLogicalPageNumbers;

            InitCommands();
            LoadActions();
        }

        /// <summary>
        /// Lists every member of the nested Action enum in declaration order, GoToAPage then
        /// OpenWebLink, for the type picker.
        /// </summary>
        public IEnumerable<Action> ActionsList
        {
            get { return Enum.GetValues(typeof(Action)).Cast<Action>(); }
        }

        public Action SelectedActionType
        {
            get { return _selectedAction; }
            set { SetProperty(ref _selectedAction, value); }
        }

        public ObservableCollection<IActionViewModel<PDF.Action>> BookmarkActions { get; private set; }

        public ICommand AddActionCommand
        {
            get { return _addActionCommand; }
        }

        public ICommand DeleteActionCommand
        {
            get { return _deleteActionCommand; }
        }

        public ICommand EditActionCommand
        {
            get { return _editActionCommand; }
        }

        public bool UseLogicalPages { get; private set; }

        public event EventHandler Changed;

        #endregion

        #region Commands

        private void InitCommands()
        {
            _addActionCommand = new DelegateCommand(AddAction);
            _deleteActionCommand = new DelegateCommand<IActionViewModel<PDF.Action>>(DeleteAction);
            _editActionCommand = new DelegateCommand<IActionViewModel<PDF.Action>>(EditAction);
        }

        /// <summary>
        /// Only when TryEdit reports a change is the sequence entry at the same index swapped for
        /// the view model's current PdfAction. The view model itself stays in BookmarkActions, so
        /// the collection needs no update.
        /// </summary>
        private void EditAction(IActionViewModel<PDF.Action> actionViewModel)
        {
            if (actionViewModel.TryEdit())
            {
                int index = BookmarkActions.IndexOf(actionViewModel);
                _actionSequence.RemoveAction(index);
                _actionSequence.InsertAction(index, actionViewModel.PdfAction);

                if (Changed != null)
                {
                    Changed(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The index is looked up in BookmarkActions before the view model is removed from it;
        /// reversing these steps would lose the position needed to remove the matching sequence
        /// entry.
        /// </summary>
        private void DeleteAction(IActionViewModel<PDF.Action> actionToDelete)
        {
            int index = BookmarkActions.IndexOf(actionToDelete);
            _actionSequence.RemoveAction(index);
            BookmarkActions.Remove(actionToDelete);

            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shows the create dialog for the selected type. Only a true dialog result adds the new
        /// view model to the list, appends its PDF action to the sequence and raises Changed; false
        /// or null leaves everything as it was.
        /// </summary>
        private void AddAction()
        {
            switch (SelectedActionType)
            {
                case Action.GoToAPage:
                    var goToVm = new CreateGoToActionViewModel(UseLogicalPages, PageZoom.Inherited);

                    var goToActiondialog = new Dialogs.CreateGoToActionDialog
                    {
                        DataContext = goToVm
                    };

                    if (goToActiondialog.ShowDialog().GetValueOrDefault())
                    {
                        BookmarkActions.Add(goToVm.Action);
                        AddToSequence(goToVm.Action.PdfAction);
                        if (Changed != null)
                        {
                            Changed(this, EventArgs.Empty);
                        }
                    }
                    break;
                case Action.OpenWebLink:
                    var actionVm = new CreateWebLinkActionViewModel();

                    var dialog = new Dialogs.CreateWebLinkActionDialog
                    {
                        DataContext = actionVm
                    };

                    if (dialog.ShowDialog().GetValueOrDefault())
                    {
                        BookmarkActions.Add(actionVm.Action);
                        AddToSequence(actionVm.Action.PdfAction);
                        if (Changed != null)
                        {
                            Changed(this, EventArgs.Empty);
                        }
                    }
                    break;
                default:
                    // Reached only with an Action value outside the two named members.
                    throw new ArgumentException(string.Format("Not suported value:{0}", SelectedActionType));
            }
        }


        /// <summary>
        /// The first added action becomes the sequence's starting action; later ones are appended
        /// at the end, matching their position in BookmarkActions.
        /// </summary>
        private void AddToSequence(PDF.Action pdfAction)
        {
            if (_actionSequence == null)
            {
                _actionSequence = new ActionSequence(_document, pdfAction);
            }
            else
            {
                _actionSequence.AddAction(pdfAction);
            }
        }

        /// <summary>
        /// Walks the sequence built from the starting action and wraps each entry by runtime type:
        /// ActionGoTo and ActionURI get editable view models, anything else an
        /// UnsupportedActionViewModel, so every entry has a view model at the same index. With no
        /// starting action the collection stays empty and the sequence stays null.
        /// </summary>
        private void LoadActions()
        {
            BookmarkActions = new ObservableCollection<IActionViewModel<PDF.Action>>();

            if (_action != null)
            {
                _actionSequence = new ActionSequence(_document, _action);

                for (int i = 0; i < _actionSequence.Count(); i++)
                {
                    PDF.Action currentPdfAction = _actionSequence.GetAction(i);
                    if ((currentPdfAction) is ActionGoTo)
                    {
                        BookmarkActions.Add(new GoToActionViewModel((ActionGoTo)currentPdfAction, UseLogicalPages, _document));
                    }
                    else if ((currentPdfAction) is ActionURI)
                    {
                        BookmarkActions.Add(new WebLinkActionViewModel((ActionURI)currentPdfAction));
                    }
                    else
                    {
                        BookmarkActions.Add(new UnsupportedActionViewModel(currentPdfAction));
                    }
                }
            }
        }

        #endregion


    }
}
