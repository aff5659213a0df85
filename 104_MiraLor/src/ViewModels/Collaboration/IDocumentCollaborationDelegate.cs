/*
 * Declares the calls a document makes to run a collaboration session. The session is identified by
 * document, revision, user, session and proxy values, and the calls cover starting, syncing,
 * closing and disconnecting. Auto-save can be paused and resumed, and there are calls to report
 * save state and errors.
 */
using System.Threading.Tasks;

namespace MiraLor.ViewModels.Collaboration;

public interface IDocumentCollaborationDelegate
{
    /// <summary>
    /// StartCollaboration and SyncTick both return a CollaborationSyncResult.
    /// </summary>
    Task<CollaborationSyncResult> StartCollaboration(ICollaborationDocumentViewModel document, string documentId,
        string revision, string userId, string sessionId, string proxyUrl, int collabModelVersion);

    void CloseCollaborationSessionForDocument(ICollaborationDocumentViewModel document, string documentId,
        string revision, string userId, string sessionId, string proxyUrl);

    void Disconnect(ICollaborationDocumentViewModel documentVM);

    Task<CollaborationSyncResult> SyncTick();

    Task PauseAutoSave();

    Task ResumeAutoSave();

    (string documentId, string sessionId, int collabModelVersion) GetActiveCollaboration(string documentId,
        string proxyUrl);

    bool IsDocumentLocalyModified();

    void MarkDocumentSavedOnServer();

    void CollaborationStoppedByError(CollaborationSyncResult.ErrorResponseCode err);

    void MarkDocumentNeedSave();

    void InitialSyncFinished();
}
