/*
 * Lists the UI reactions that collaboration can trigger. Most are void calls that show an error or
 * message, one returns whether protection was removed, and two are awaitable connect or
 * save-and-reload operations.
 */
using System.Threading.Tasks;

namespace MiraLor.ViewModels.Collaboration
{
    public interface ICollaborationUIInteractions
    {
        void SaveAsFileToTelreZo();
        void ShowAutoSaveStartedOnDifferentVersionError();
        void ShowAutoSaveSessionExpiredError();
        void ShowGeneralCollaborationStopedError();
        void ShowOfflineError();
        void ShowDocumentDeletedOnServer();
        void ShowUpdateClientMessage();
        void ShowVersionGeneratorFailingMessage();
        /// <summary>
        /// Unlike the void notifications, this returns a bool that tells whether protection removal
        /// succeeded.
        /// </summary>
        bool TryRemoveProtectionForFile();
        Task TryToConnectForCollaboration();
        Task SaveDriveFileAndReloadWithAutoSave();
        void AccessRightsBecomeReadOnly();
        void AccessToFileWasRemoved();
        void ShowNoAccessError();
        void ShowUnsupportedFileError(string messageId);
    }
}
