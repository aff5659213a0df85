/*
 * Groups progress for opening a file: a download reporter, an initial-sync reporter, and signals
 * that the download phase and the whole open have completed.
 */
namespace MiraLor.ViewModels
{
    public interface IOpenFileProgress
    {
        IDownloadProgress DownloadProgress { get; }
        IInitialCollaborationSyncProgress InitialCollaborationSyncProgress { get; }
        void CompleteDownload(bool hasCollaborationChangesPending);
        void CompleteOpenFile();
    }
}
