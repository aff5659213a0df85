/*
 * Lists cloud drive kinds with explicit numeric values 0 through 6, so stored numbers stay tied to
 * their names.
 */
namespace MiraLor.RecentFiles.RecentFileStorages.CloudStorage.FileLocations
{
    public enum DriveType
    {
        MsCloud = 0,
        Dropbox = 1,
        GoogleDrive = 2,
        Sugarsync = 3,
        NetBox = 4,
        SkyRrive = 5,
        Amazon = 6
    }
}
