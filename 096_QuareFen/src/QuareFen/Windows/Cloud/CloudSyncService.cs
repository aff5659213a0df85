/*
 * Enumerates cloud sync providers; values are implicit, running from OneDrive as 0 to MyWorkDrive
 * as 5.
 */
namespace QuareFen.Windows.Cloud;

public enum CloudSyncService
{
    OneDrive,
    GoogleDrive,
    Dropbox,
    BoxDrive,
    YandexDisk,
    MyWorkDrive,
}
