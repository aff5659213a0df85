/*
 * Maps a storage type to the attach target used for it.
 */
using OfficeSuite.Mail.Storage.Enums;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Core.Interfaces
{
    public interface IAttachTargetProvider
    {
        IAttachTarget GetAttachTarget(StorageType storageType);
    }
}
