/*
 * Event arguments that hold two groupings of column values: lists of values keyed by id, and lists
 * of ids keyed by column. Both dictionaries are stored as passed in.
 */
using System;
using System.Collections.Generic;
namespace OfficeSuite.Organizer.Data
{
    public sealed class DataItemsChangedEventArgs<TColumn> : DataRepositoryEventArgs
    {
        public DataItemsChangedEventArgs(
             Dictionary<ulong, List<ColumnValue<TColumn>>> groupValuesById,
             Dictionary<TColumn, List<ulong>> groupIdsByColumn)
        {
            GroupValuesById = groupValuesById;
            GroupIdsByColumn = groupIdsByColumn;
        }

        public Dictionary<ulong, List<ColumnValue<TColumn>>> GroupValuesById { get; }
        public Dictionary<TColumn, List<ulong>> GroupIdsByColumn { get; }
    }
}
