/*
 * Settable sync flag and local version number for entities that take part in synchronization.
 */
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Storage.Interfaces
{
    public interface ISynchronizableEntity
    {
        public SyncFlag SyncFlag { get; set; }

        public ulong LocalVersion { get; set; }
    }
}
