/*
 * Stands in for a collaboration view model when collaboration cannot run, and holds the exception
 * that caused it. Every state property returns a fixed value (empty strings, false, -1, Read
 * access, a null registry), and every setter discards its input, so bindings cannot change what is
 * shown. The lifecycle methods finish at once and do nothing. Only ToggleAutoSave and
 * ShowErrorForReason act: both branch on the runtime type of the stored exception and call the UI
 * interactions object to reconnect, unprotect and reload, or show the matching error.
 */
namespace MiraLor.ViewModels.Collaboration
{
    using System;
    using System.Threading.Tasks;
    using Cloud;
    using QuareFen.Telemetry;
    using MiraLor.Cloud;
    using OfficeSuite.BrivoVia.Data;
    using OfficeSuite.BrivoVia.Exceptions;
    using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;
    using Prism.Mvvm;

    public class CollaborationDisabledViewModel : BindableBase, ICollaborationViewModel
    {
        /// <summary>
        /// The reason collaboration is off; it is not checked for null, and a null reason fails
        /// every type test and ends in the general error message.
        /// </summary>
        public readonly Exception DisabledReason;
        private readonly ICollaborationUIInteractions _ui;

        public CollaborationDisabledViewModel(Exception error, ICollaborationUIInteractions ui)
        {
            this.DisabledReason = error;
            this._ui = ui;
        }

        public bool IsCollaborationSupportedOnCurrentFile => false;

        public bool IsSyncEnabled => false;

        public string FileKey => string.Empty;

        /// <summary>
        /// RevisionId, SessionId, AccountId, CollabModelVersion and ShareAccess ignore writes, so
        /// reading back after a set still gives the fixed value.
        /// </summary>
        public string RevisionId
        {
            get => string.Empty;
            set
            {
            }
        }

        public string SessionId
        {
            get => string.Empty;
            set
            {
            }
        }

        public string AccountId
        {
            get => string.Empty;
            set
            {
            }
        }

        public int CollabModelVersion
        {
            get => -1;
            set
            {
            }
        }

        public bool IsAutoSaveEnabled => false;

        public bool IsOnline => false;

        public bool PendingServerChanges => false;

        public ShareAccess ShareAccess
        {
            get => ShareAccess.Read;
            set
            {
            }
        }

        public UserRegistryViewModel UserRegistryViewModel => null;

        /// <summary>
        /// Has no setter and no initializer, so this is always false.
        /// </summary>
        public bool HasUsersToDisplay { get; }

        /// <summary>
        /// The only member that keeps a written value; nothing here reads it.
        /// </summary>
        public int InitialPendingOperations { get; set; }

        public Task Start(ICollaborationDocumentViewModel documentVM) => Task.CompletedTask;

        public Task Stop(ICollaborationDocumentViewModel documentVM) => Task.CompletedTask;

        public Task Save() => Task.CompletedTask;

        public Task<bool> TryConnectForFile() => Task.FromResult(false);

        public void AddSyncBlocker(ISyncBlocker blocker)
        {
        }

        public void RemoveSyncBlocker(ISyncBlocker blocker)
        {
        }

        /// <summary>
        /// The branches are tried in order. Network, cancellation and server-unavailable reasons
        /// retry the connection. A protected file is saved and reloaded only if removing its
        /// protection succeeds. A not-started session is saved and reloaded directly. Any other
        /// reason, null included, only shows its error.
        /// </summary>
        public async Task ToggleAutoSave()
        {
            if (this.DisabledReason is System.Net.WebException ||
                this.DisabledReason is OperationCanceledException ||
                this.DisabledReason is ServerUnavailableException)
            {
                await this._ui.TryToConnectForCollaboration();
            }
            else if (this.DisabledReason is CollaborationDisabledForProtectedFileException)
            {
                if (this._ui.TryRemoveProtectionForFile())
                {
                    await this._ui.SaveDriveFileAndReloadWithAutoSave();
                }
            }
            else if (this.DisabledReason is CollaborationNotStartedException)
            {
                await this._ui.SaveDriveFileAndReloadWithAutoSave();
            }
            else
            {
                this.ShowErrorForReason();
            }

            // Raised on every path even though the value stays false, so a bound toggle re-reads
            // it and returns to off.
            this.RaisePropertyChanged(nameof(this.IsAutoSaveEnabled));
        }

        /// <summary>
        /// Maps the reason to one UI message. A type switch takes the first matching case, so a
        /// subclass of a listed type gets that type's message, and null falls to default.
        /// </summary>
        public void ShowErrorForReason()
        {
            switch (this.DisabledReason)
            {
                case CollaborationStartedOnDifferentRevisionException _:
                    this._ui.ShowAutoSaveStartedOnDifferentVersionError();
                    break;
                case NoCollaborationForTheFileException _:
                    this._ui.ShowAutoSaveSessionExpiredError();
                    break;
                case System.Net.WebException _:
                case ServerUnavailableException _:
                    this._ui.ShowOfflineError();
                    break;
                // A cancelled operation shows nothing.
                case OperationCanceledException _:
                    break;
                // Server error codes that have their own message; any other code, such as
                // BadFormedRequest, gets the general error.
                case ServerErrorException errorResponse:
                {
                    switch (errorResponse.Code)
                    {
                        case CollaborationSyncResult.ErrorResponseCode.DocumentDeletedOnServer:
                        {
                            this._ui.ShowDocumentDeletedOnServer();
                            break;
                        }
                        case CollaborationSyncResult.ErrorResponseCode.VersionGeneratorFailing:
                        {
                            this._ui.ShowVersionGeneratorFailingMessage();
                            break;
                        }
                        case CollaborationSyncResult.ErrorResponseCode.InsufficientRights:
                        {
                            this._ui.ShowNoAccessError();
                            break;
                        }
                        default:
                            this._ui.ShowGeneralCollaborationStopedError();
                            break;
                    }

                    break;
                }

                // Alias for the BrivoVia server error type; only the incompatible-app-version code
                // asks the user to update the client.
                case ServerCodeErrorException serverCodeError:
                {
                    if (serverCodeError.Code == ApiErrorCode.collaborationIncompatibleAppVersion)
                    {
                        this._ui.ShowUpdateClientMessage();
                    }
                    else
                    {
                        this._ui.ShowGeneralCollaborationStopedError();
                    }

                    break;
                }

                // Shows nothing; ToggleAutoSave handles this reason by offering to remove
                // protection.
                case CollaborationDisabledForProtectedFileException _:
                    break;
                case CollaborationDisabledForUnsupportedFileException unsupportedFileException:
                    this._ui.ShowUnsupportedFileError(unsupportedFileException.ErrorMessage);
                    break;
                case AccessToFileRemovedException _:
                    this._ui.AccessToFileWasRemoved();
                    break;
                default:
                    this._ui.ShowGeneralCollaborationStopedError();
                    break;
            }
        }

        /// <summary>
        /// The update, save-notification and telemetry hooks do nothing here.
        /// </summary>
        public void UpdateFromCollaborationDocumentModel(ICollaborationDocumentViewModel documentVM)
        {
        }

        public void NewRevisionSaved(ICollaborationDocumentViewModel documentVM)
        {
        }

        public void EnhanceTelemetryScope(IScope scope)
        {
        }
    }
}
