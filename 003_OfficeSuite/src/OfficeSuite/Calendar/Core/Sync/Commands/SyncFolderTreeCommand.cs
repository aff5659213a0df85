/*
 * Parameterless command whose instances all compare equal and share one hash code, so duplicates
 * collapse in hashed collections.
 */
using System;
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Calendar.Core.Sync.Commands
{
    public class SyncFolderTreeCommand : ICommand
    {
        /// <summary>
        /// Computed once per process from the Type object.
        /// </summary>
        private static Int32 hashcode = typeof(SyncFolderTreeCommand).GetHashCode();

        public override Boolean Equals(Object obj)
        {
            // Subclass instances also count as equal because `is` matches derived types.
            return obj is SyncFolderTreeCommand;
        }

        public override Int32 GetHashCode()
        {
            return hashcode;
        }
    }
}
