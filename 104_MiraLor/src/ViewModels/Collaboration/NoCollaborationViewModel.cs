using QuareFen.Telemetry;
using OfficeSuite.BrivoVia.Data;
using Prism.Mvvm;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MiraLor.ViewModels.Collaboration;

/// <summary>
/// A collaboration view model that does nothing (eg. when the user is not signed in).
/// </summary>
class NoCollaborationViewModel(ICollaborationUIInteractions ui) : BindableBase, ICollaborationViewModel
{
    private readonly ICollaborationUIInteractions _ui = ui;
    /// <summary>
    /// Only UpdateFromCollaborationDocumentModel sets this. Until it is called it stays false, so
    /// ToggleAutoSave goes straight to the save-as step.
    /// </summary>
    private bool _documentHasProtection;

    public bool IsCollaborationSupportedOnCurrentFile => false;
    public bool IsSyncEnabled => false;
    public ICommand ToggleSync => null;
    public string FileKey => string.Empty;
    /// <summary>
    /// The setters discard assigned values, so these properties always read back their fixed value.
    /// </summary>
    public string RevisionId { get => string.Empty; set { } }
    public string SessionId { get => string.Empty; set { } }
    public string AccountId => string.Empty;
    public int CollabModelVersion { get => -1; set { } }
    public bool IsAutoSaveEnabled => false;
    public bool IsOnline => false;
    public bool PendingServerChanges => false;
    public ShareAccess ShareAccess { get => ShareAccess.Read; set { } }
    public UserRegistryViewModel UserRegistryViewModel => null;
    public bool HasUsersToDisplay { get; }
    public int InitialPendingOperations { get; set; }

    public Task Start(ICollaborationDocumentViewModel documentVM) => Task.CompletedTask;
    public Task Stop(ICollaborationDocumentViewModel documentVM) => Task.CompletedTask;

    public Task ToggleAutoSave()
    {
        // original behavior: if the doc has protection, don't save automatically after enabling
        // non-collaborative autosave. Instead, show the "remove protection\save as" dialog.
        
        if (!_documentHasProtection || _ui.TryRemoveProtectionForFile())
        {
            // Reached when the document has no protection or its removal succeeded. If removal
            // fails, nothing is saved.
            _ui.SaveAsFileToTelreZo();
        }

        // in online view the IsAutoSaveEnabled property status changes when the doc is saved on server
        // in offline view the IsAutoSaveEnabled property status doesn't change, so this refreshes it
        RaisePropertyChanged(nameof(IsAutoSaveEnabled));

        // Both UI calls run before this returns, so the task is already complete for callers.
        return Task.CompletedTask;
    }

    public Task Save() => Task.CompletedTask;
    public Task<bool> TryConnectForFile() => Task.FromResult(false);

    public void AddSyncBlocker(ISyncBlocker blocker) { }
    public void RemoveSyncBlocker(ISyncBlocker blocker) {}

    public void UpdateFromCollaborationDocumentModel(ICollaborationDocumentViewModel documentVM)
        => _documentHasProtection = documentVM.HasProtection;

    public void NewRevisionSaved(ICollaborationDocumentViewModel documentVM) { }
    public void EnhanceTelemetryScope(IScope scope) { }
}
