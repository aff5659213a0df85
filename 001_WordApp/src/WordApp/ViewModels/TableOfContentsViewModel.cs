/*
 * Represents one table of contents in the document by its text range and exposes select, update
 * and delete commands. Each command acts on Range through the editor view or the update dialog.
 * Afterwards, the update and delete commands send focus back to the cursor.
 */
using System.Windows;
using System.Windows.Input;
using MiraLor;
using quarefen;
using quarefen.wordbe;
using WordApp.Dialogs;

namespace WordApp.ViewModels
{
    public class TableOfContentsViewModel : RectViewModel
    {
        ICommand _selectCommand;
        ICommand _updateCommand;
        ICommand _deleteCommand;

        WordBasePresenterViewModel _model;

        public TDTextRange Range { get; set; } = new TDTextRange();

        public bool ShowModifyButtons { get; set; }

        /// <summary>
        /// Each command is created the first time it is read and cached after that, so bindings
        /// keep getting the same instance.
        /// </summary>
        public ICommand SelectCommand => _selectCommand ?? (_selectCommand = new DelegateCommand(Select));

        public ICommand UpdateCommand => _updateCommand ?? (_updateCommand = new DelegateCommand(Update));

        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new DelegateCommand(Delete));

        public TableOfContentsViewModel(WordBasePresenterViewModel model)
        {
            _model = model;
        }

        private void Select(object param)
        {
            _model?.Model?.getEditorView()?.selectTOCInRange(Range);
        }

        private void Update(object param)
        {
            // The dialog is given this item's range. ShowDialog blocks until the dialog closes,
            // and only then is focus requested.
            Window dialog = new UpdateTOCDialog(_model)
            {
                TextRange = Range,
            };

            dialog.ShowDialog();
            _model?.CursorViewModel?.RequestFocus(true);
        }

        private void Delete(object param)
        {
            _model?.Model?.getEditorView()?.deleteTOCRange(Range);
            _model?.CursorViewModel?.RequestFocus(true);
        }

        /// <summary>
        /// Equality combines the base rectangle comparison with Range and ShowModifyButtons. The
        /// holder's list setter relies on this to skip unchanged lists.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is TableOfContentsViewModel other)
            {
                return base.Equals(obj) && Range.Equals(other.Range) && ShowModifyButtons.Equals(other.ShowModifyButtons);
            }

            return false;
        }

        /// <summary>
        /// The hash uses the same three parts as Equals, so items that are equal also hash the
        /// same.
        /// </summary>
        public override int GetHashCode()
        {
            return MiraLor.Utils.HashCode.Combine(base.GetHashCode(), Range.GetHashCode(), ShowModifyButtons.GetHashCode());
        }
    }
}
