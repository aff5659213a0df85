/*
 * Adapts the collaboration framework's document delegate to the spreadsheet engine by forwarding
 * each call to static ExcelLib methods. A session goes from start through repeated sync ticks to
 * close or disconnect, while modification flags and auto-save pause and resume pass straight
 * through. Methods returning tasks do their work synchronously and hand back tasks that are
 * already complete.
 */
using ExcelLibInterop;
using MiraLor.ViewModels.Collaboration;
using System.Threading.Tasks;
using CollaborationSyncResult = MiraLor.ViewModels.Collaboration.CollaborationSyncResult;

namespace Spreadsheet.ViewModels.Collaboration;

public class SheetsDocumentCollaboration : IDocumentCollaborationDelegate
{
    ICollaborationDocumentViewModel _document;

    public void CloseCollaborationSessionForDocument(ICollaborationDocumentViewModel document, string documentId, string revision, string userId, string sessionId, string proxyUrl)
    {
        ExcelLib.CloseCollaborationSessionForDocument(documentId, revision, userId, sessionId, proxyUrl, null);
    }

    public void CollaborationStoppedByError(CollaborationSyncResult.ErrorResponseCode err)
    {
        ExcelLib.AcknowledgeErrorAndLeaveCollaboration(err);
    }

    public void Disconnect(ICollaborationDocumentViewModel documentVM)
    {
        ExcelLib.DisconnectCollaboration();
    }

    public (string, string, int) GetActiveCollaboration(string documentId, string proxyUrl)
    {
        // Only an OK connection result yields the file revision, session id and model version; any
        // other result returns empty strings and zero.
        var connResult = ExcelLib.TryConnectForFile(documentId, proxyUrl);
        if (connResult.result == CollaborationFileConnectionResultEnum.OK)
        {
            return (connResult.fileRevision, connResult.sessionId, connResult.collabModelVersion);
        }
        return ("", "", 0);
    }

    public void InitialSyncFinished()
    {
    }

    public bool IsDocumentLocalyModified()
    {
        return ExcelLib.IsModified();
    }

    public void MarkDocumentNeedSave()
    {
        ExcelLib.SetModified();
    }

    public void MarkDocumentSavedOnServer()
    {
        ExcelLib.ClearModified();
    }

    public Task PauseAutoSave()
    {
        ExcelLib.PauseAutoSave();
        return Task.CompletedTask;
    }

    public Task ResumeAutoSave()
    {
        ExcelLib.ResumeAutoSave();
        return Task.CompletedTask;
    }

    public Task<CollaborationSyncResult> StartCollaboration(ICollaborationDocumentViewModel document, string documentId, string revision, string userId, string sessionId, string proxyUrl, int collabModelVersion)
    {
        // The document is kept and the engine starts its session synchronously; the result
        // returned is a fresh default CollaborationSyncResult, not one reported by the engine.
        _document = document;
        ExcelLib.StartCollaboration(documentId, revision, userId, sessionId, proxyUrl, collabModelVersion, null);
        return Task.FromResult(new CollaborationSyncResult());
    }

    public Task<CollaborationSyncResult> SyncTick()
    {
        // Fetches server state without applying it; the engine's fields are then copied into the
        // framework's result type.
        var syncResult = ExcelLib.SyncWithoutApply();

        var result = new CollaborationSyncResult()
        {
            ErrorMessage = syncResult.errorMessage,
            ErrorCode = syncResult.errorCode,
            ServerConnectionState = syncResult.serverConnectionState,
            Status = syncResult.status
        };

        // Received changes are applied only when there was no error, all operations have arrived
        // and the engine holds pending changes; otherwise they stay pending for a later tick.
        if (!result.HasError && result.AllOperationsReceived)
        {
            if (ExcelLib.HasPendingChanges())
                ExcelLib.ApplyPendingChanges();
        }

        return Task.FromResult(result);
    }
}
