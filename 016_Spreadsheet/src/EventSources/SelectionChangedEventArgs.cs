/*
 * Event arguments whose constructor sets two public flags: whether the selection changed and
 * whether it was updated.
 */
using System;

namespace Spreadsheet.EventSources
{

    public class SelectionChangedEventArgs : EventArgs
    {
        public bool Changed;
        public bool Updated;

        public SelectionChangedEventArgs(bool changed, bool updated)
        {
            this.Changed = changed;
            this.Updated = updated;
        }
    }
}
