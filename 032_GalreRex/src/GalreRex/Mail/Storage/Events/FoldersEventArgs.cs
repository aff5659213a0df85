/*
 * Event payload carrying a folder event type, the affected folders and a set of property names,
 * all assigned after construction.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Enums;

namespace OfficeSuite.Mail.Storage.Events
{
    public class FoldersEventArgs : EventArgs
    {
        public FolderEventType EventType { get; set; }

        public IEnumerable<Folder> Folders { get; set; }

        public HashSet<string> UpdatedProperties { get; set; }
    }
}
