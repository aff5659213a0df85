/*
 * Mutable holder of two string identifiers and an integer folder id. It does not derive from
 * EventArgs.
 */
using System;

namespace OfficeSuite.Calendar.Core.EventArguments
{
    public class AlarmSchedulerDatasetDeletedArgs
    {
        public string UniqueIdentifier { get; set; }
        public string ComponentIdentifier { get; set; }
        public Int32 FolderId { get; set; }
    }
}
