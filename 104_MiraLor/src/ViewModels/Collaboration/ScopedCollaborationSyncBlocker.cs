/*
 * Blocks collaboration sync while an instance lives: the constructor registers it with the view
 * model and Dispose unregisters it. With a null view model, neither happens.
 */
using System;

namespace MiraLor.ViewModels.Collaboration
{
    public class ScopedCollaborationSyncBlocker : ISyncBlocker, IDisposable
    {
        private readonly ICollaborationViewModel _collabVM;

        public ScopedCollaborationSyncBlocker(ICollaborationViewModel collabVM)
        {
            _collabVM = collabVM;
            _collabVM?.AddSyncBlocker(this);
        }

        public bool Blocked => true;

        public void Dispose()
        {
            _collabVM?.RemoveSyncBlocker(this);
        }
    }
}
