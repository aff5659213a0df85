/*
 * Immutable event data about a change to a contacts folder: the kind of event, the owning account,
 * the folder id, its name and parent name, whether it can be manipulated, and limits on emails,
 * addresses and phones.
 */
using System;
using OfficeSuite.Contacts.Storage.Enums;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Contacts.Core.EventArguments
{
    public class FolderChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Every value is set only here and exposed through get-only properties, stored as given
        /// with no null or range checks.
        /// </summary>
        public FolderChangedEventArgs(
            FolderEventType eventType, Account account, ulong folderId, string name, string parentName, bool canManipulate, int maxEmails, int maxAddresses, int maxPhones)
        {
            EventType = eventType;
            Account = account;
            FolderId = folderId;
            Name = name;
            ParentName = parentName;
            CanManipulate = canManipulate;
            MaxEmails = maxEmails;
            MaxAddresses = maxAddresses;
            MaxPhones = maxPhones;
        }

        public FolderEventType EventType { get; }

        public Account Account { get; }

        public ulong FolderId { get; }

        public string Name { get; }

        public string ParentName { get; }

        public bool CanManipulate { get; }

        public int MaxEmails { get; }

        public int MaxAddresses { get; }

        public int MaxPhones { get; }
    }
}
