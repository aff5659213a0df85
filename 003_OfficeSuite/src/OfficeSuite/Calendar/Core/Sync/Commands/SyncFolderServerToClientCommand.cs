/*
 * Immutable command holding only an unsigned 64-bit folder id, set once in the constructor.
 */
using System;
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Calendar.Core.Sync.Commands
{
    public class SyncFolderServerToClientCommand : ICommand
    {
        public SyncFolderServerToClientCommand(UInt64 folderId)
        {
            FolderId = folderId;
        }

        public UInt64 FolderId { get; }
    }
}
