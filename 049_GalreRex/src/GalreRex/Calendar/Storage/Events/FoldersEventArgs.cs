/*
 * Event payload for folder changes: the kind of change, the folders affected, and the names of the
 * properties that were updated.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Enums;
using System;

namespace OfficeSuite.Calendar.Storage.Events
{
    public class FoldersEventArgs : EventArgs
    {
        public FolderEventType EventType { get; set; }
        public IEnumerable<Folder> Folders { get; set; }
        public HashSet<string> UpdatedProperties { get; set; }
    }
}
