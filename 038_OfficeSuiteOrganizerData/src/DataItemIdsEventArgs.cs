/*
 * Event arguments that carry a read-only list of unsigned 64-bit ids for a repository event.
 */
using System;
using System.Collections.Generic;
namespace OfficeSuite.Organizer.Data;

public sealed class DataItemIdsEventArgs : DataRepositoryEventArgs
{
    public DataItemIdsEventArgs(IReadOnlyList<ulong> ids)
    {
        Ids = ids;
    }

    public IReadOnlyList<ulong> Ids { get; }
}
