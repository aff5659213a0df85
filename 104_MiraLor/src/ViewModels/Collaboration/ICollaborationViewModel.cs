/*
 * Declares what a collaboration component exposes to callers: read-only flags and identifiers, a
 * few settable session values, and asynchronous lifecycle operations that each take a document
 * view model. Because it extends INotifyPropertyChanged, implementers can raise change
 * notifications for any of these properties.
 */
using QuareFen.Telemetry;
using OfficeSuite.BrivoVia.Data;
using System.ComponentModel;
using System.Threading.Tasks;

namespace MiraLor.ViewModels.Collaboration;

/// <summary>
/// Interface used to access Collaboration Component properties
/// </summary>
public interface ICollaborationViewModel : INotifyPropertyChanged
{
    public bool IsCollaborationSupportedOnCurrentFile { get; }
    public bool IsSyncEnabled { get; }
    public string FileKey { get; }
    /// <summary>
    /// RevisionId, SessionId, CollabModelVersion, ShareAccess and InitialPendingOperations have
    /// setters, unlike FileKey, AccountId and the status flags.
    /// </summary>
    public string RevisionId { get; set; }
    public string SessionId { get; set; }
    public int CollabModelVersion { get; set; }
    public string AccountId { get; }
    public bool IsOnline { get; }
    public bool IsAutoSaveEnabled { get; }
    public bool PendingServerChanges { get; }
    ShareAccess ShareAccess { get; set; }
    public UserRegistryViewModel UserRegistryViewModel { get; }
    public bool HasUsersToDisplay { get; }
    public int InitialPendingOperations { get; set; }

    Task<bool> TryConnectForFile();
    Task Start(ICollaborationDocumentViewModel documentVM);
    Task Stop(ICollaborationDocumentViewModel documentVM);
    Task Save();

    void AddSyncBlocker(ISyncBlocker blocker);
    void RemoveSyncBlocker(ISyncBlocker blocker);
    Task ToggleAutoSave();
    void UpdateFromCollaborationDocumentModel(ICollaborationDocumentViewModel documentVM);
    public void NewRevisionSaved(ICollaborationDocumentViewModel documentVM);
    void EnhanceTelemetryScope(IScope scope);
}
