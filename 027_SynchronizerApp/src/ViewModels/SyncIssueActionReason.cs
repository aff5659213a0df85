/*
 * Why a sync issue needs action: none, file size limit, or low cloud space.
 */
namespace SynchronizerApp.ViewModels;

public enum SyncIssueActionReason
{
    None,

    FileSizeLimit,

    NotEnoughCloudSpace
}
