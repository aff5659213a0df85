/*
 * Records a debug history of the document's undo command names. On each modification the current
 * list is taken and added as a new version unless it matches the newest one item for item. Each
 * version is exposed as a "Version n" label, the selected version's command names are exposed, and
 * an undo position is derived from that version and the library's undo position. Loading a
 * document clears the history and starts again from the loaded state.
 */
using ExcelLibInterop;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Spreadsheet.ViewModels
{
    public class CollabUndoRedoViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// One entry per recorded version, oldest first; each entry is the undo command name list
        /// read at that time.
        /// </summary>
        List<List<string>> _history = new List<List<string>>();
        /// <summary>
        /// Index into _history of the selected version; -1 means none, and the first ReloadHistory
        /// moves it to 0.
        /// </summary>
        int _selectedCommandsHistoryIndex = -1;

        internal void Initialize()
        {
            GlobalControlEvents.DocumentModified += OnDocumentModified;
            GlobalControlEvents.DocumentLoaded += OnDocumentLoaded;
            ReloadHistory();
        }

        private void OnDocumentLoaded(object sender, EventArgs e)
        {
            _history = new List<List<string>>();
            _selectedCommandsHistoryIndex = -1;
            ReloadHistory();
        }

        internal void Shutdown()
        {
            GlobalControlEvents.DocumentModified -= OnDocumentModified;
            GlobalControlEvents.DocumentLoaded -= OnDocumentLoaded;
        }

        private void OnDocumentModified(object sender, DocumentModifiedEventArgs e)
        {
            ReloadHistory();
        }

        /// <summary>
        /// Example: if the last version holds [A, B] and the library reports [A, B], nothing
        /// changes. If it reports [A, B, C], a version is added and the selected index moves up by
        /// one, from 1 to 2 when the newest was selected.
        /// </summary>
        private void ReloadHistory()
        {
            var newList = ExcelLib.UndoCommandNames;
            if (_history.Count > 0)
            {
                var lastVersion = _history[_history.Count - 1];
                if (lastVersion.Count == newList.Count)
                {
                    bool identical = true;
                    for (int i = 0; i < lastVersion.Count; ++i)
                        identical = identical && lastVersion[i] == newList[i];

                    if (identical) //do not add version if it equals the previous one (e.g happens for scrolling)
                        return;
                }

            }

            _history.Add(newList);
            OnPropertyChanged("CommandsHistory");
            // Incremented instead of set to the last index, so a selection on an older version
            // moves one step forward rather than jumping to the newest.
            SelectedCommandsHistoryIndex++;
            OnPropertyChanged("DebugUndoPos");

        }

        /// <summary>
        /// Builds a fresh list on every read; the labels carry only the position, e.g. three
        /// versions give "Version 0" to "Version 2".
        /// </summary>
        public List<string> CommandsHistory
        {
            get
            {
                var result = new List<string>();
                for (int i = 0; i < _history.Count; ++i)
                    result.Add("Version " + i.ToString());

                return result;
            }
        }

        public int SelectedCommandsHistoryIndex
        {
            get { return _selectedCommandsHistoryIndex; }
            set
            {
                if (value != _selectedCommandsHistoryIndex)
                {
                    _selectedCommandsHistoryIndex = value;
                    OnPropertyChanged("DebugUndoCommandNames");
                    OnPropertyChanged("SelectedCommandsHistoryIndex");
                }
            }
        }

        /// <summary>
        /// Returns null when the index is -1 or past the end of the history.
        /// </summary>
        public List<string> DebugUndoCommandNames
        {
            get
            {
                if (_selectedCommandsHistoryIndex > -1 && _selectedCommandsHistoryIndex < _history.Count)
                    return _history[_selectedCommandsHistoryIndex];

                return null;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Example: 5 command names in the selected version and an undo position of 1 give 5 - 1 -
        /// 1 = 3. With no version selected the count is 0, so the result is -UndoPosition - 1. The
        /// setter ignores its value and only re-raises the notification.
        /// </summary>
        public int DebugUndoPos
        {
            get { return (DebugUndoCommandNames?.Count ?? 0) - ExcelLib.UndoPosition - 1; }
            set
            {
                OnPropertyChanged("DebugUndoPos");
            }
        }

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
