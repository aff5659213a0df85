/*
 * Immutable pair of a sync operation state and a payload of any type, both fixed in the
 * constructor.
 */
using OfficeSuite.Calendar.Sync.Data;

namespace OfficeSuite.Calendar.Core.Sync.Data
{
    internal class SyncOperation<TData>
    {
        public SyncOperationState State { get; }
        public TData Data { get; }
        public SyncOperation (SyncOperationState state, TData data)
        {
            this.State = state;
            this.Data = data;
        }
    }
}
