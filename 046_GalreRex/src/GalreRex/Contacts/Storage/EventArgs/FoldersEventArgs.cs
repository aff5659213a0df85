/*
 * Carries a folder event's type and its affected folders, both fixed at construction, plus a
 * settable set of updated property names.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Enums;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Contacts.Storage.EventArgs
{
    public class FoldersEventArgs : System.EventArgs
    {
        public FoldersEventArgs(FolderEventType eventType, IEnumerable<Folder> folders)
        {
            EventType = eventType;
            Folders = folders;
        }

        public FolderEventType EventType { get; }

        public IEnumerable<Folder> Folders { get; }

        /// <summary>
        /// The constructor never assigns this, so it stays null unless a caller sets it.
        /// </summary>
        public HashSet<string> UpdatedProperties { get; set; }
    }
}
