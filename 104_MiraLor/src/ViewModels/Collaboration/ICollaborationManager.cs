/*
 * Manages collaboration for documents. It reports whether collaboration is supported and raises an
 * event when that changes, and it creates one of three view models: active collaboration for a
 * file, no collaboration, or collaboration disabled for a given exception.
 */
using System;
using System.Threading;

namespace MiraLor.ViewModels.Collaboration;

public interface ICollaborationManager
{
    event CollaborationSupportedChangedDelegate CollaborationSupportedChanged;

    bool CollaborationSupported { get; }

    bool StartCollaborationOnBrivoVia { get; }

    /// <summary>
    /// Progress and cancellation are optional, defaulting to null and none, so callers may pass
    /// only the three identifiers.
    /// </summary>
    ICollaborationViewModel CreateCollaborationForFile(string fileKey, string fileAccountId, string userAccountId, IInitialCollaborationSyncProgress progress = null, CancellationToken cancellationToken = default);

    ICollaborationViewModel CreateNoCollaborationViewModel();
    CollaborationDisabledViewModel CreateCollaborationDisabledViewModel(Exception reason);
}
