/*
 * Drives the bookmark actions dialog for one outline item. It hands the item's current action to
 * an ActionsControlViewModel for editing and exposes OK and Cancel commands that set DialogResult.
 * Only OK writes back, by applying the edited ActionSequence to the item.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Windows.Input;

using Document = PDF.Document;
using Outline = PDF.Outline;

namespace PDFCommon.Bookmarks.ViewModels
{
    public class BookmarkActionsViewModel : BindableBase
    {
        #region Types

        public enum Action
        {
            GoToAPage,
            OpenWebLink
        }

        #endregion

        #region Private Fields

        private Outline.Item _bookmarkItem;
        private DelegateCommand _okCommand;
        private DelegateCommand _cancelCommand;
        private bool? _dialogResult;

        private ActionsControlViewModel actionsViewModel;

        #endregion

        #region Public Properties

        public ActionsControlViewModel ActionsViewModel
        {
            get { return this.actionsViewModel; }
        }


        public BookmarkActionsViewModel(Outline.Item bookmarkItem, Document document)
        {
            _bookmarkItem = bookmarkItem;
            // The item's current action, which may be null, seeds the nested view model.
            actionsViewModel = new ActionsControlViewModel(bookmarkItem.Action, document);

            InitCommands();
        }


        public ICommand OkCommand
        {
            get { return _okCommand; }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            private set { SetProperty(ref _dialogResult, value); }
        }

        #endregion

        #region Commands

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
        /// Applies the edited sequence to the bookmark, then sets DialogResult to true. When the
        /// item had no action and none was added, ActionSequence is still null at this point.
        /// </summary>
        private void Ok()
        {
            _bookmarkItem.SetActionSequence(actionsViewModel.ActionSequence);
            DialogResult = true;
        }

        #endregion
    }
}
