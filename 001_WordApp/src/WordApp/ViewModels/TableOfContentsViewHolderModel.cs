/*
 * Holds the list of table-of-contents items shown for a document, plus the drag and focus actions
 * for that view. The setter replaces the list and raises a change notification only when the new
 * list differs item by item.
 */
using MiraLor;
using System;
using System.Collections.Generic;
using System.Linq;
using quarefen;
using quarefen.wordbe;

namespace WordApp.ViewModels
{
    public class TableOfContentsViewHolderModel : ViewModelBase
    {
        private List<TableOfContentsViewModel> _tableOfContentsList = new List<TableOfContentsViewModel>();
        WordBasePresenterViewModel _model;

        public List<TableOfContentsViewModel> TableOfContentsList
        {
            get
            {
                return _tableOfContentsList;
            }
            set
            {
                // SequenceEqual relies on TableOfContentsViewModel.Equals, so an equal rebuilt
                // list raises no notification. A null value makes SequenceEqual throw.
                if (!_tableOfContentsList.SequenceEqual(value))
                {
                    _tableOfContentsList = value;
                    NotifyPropertyChanged(nameof(TableOfContentsList));
                }
            }
        }

        public TableOfContentsViewHolderModel(WordBasePresenterViewModel model)
        {
            _model = model;
        }

        public void StartDragDrop(object sender)
        {
            // Dragging starts only in the main text and only when the mouse status does not
            // already mark a drag source.
            if (_model?.DocumentTextId == DocumentEditorTextId.mainText && _model?.MouseStatus?.DragDropSource == false)
            {
                _model?.StartDragDrop(sender);
            }
        }

        public void EndSelect()
        {
            _model?.CursorViewModel?.RequestFocus(true);
        }
    }
}
