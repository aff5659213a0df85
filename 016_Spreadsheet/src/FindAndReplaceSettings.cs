/*
 * Serializable set of four independent find-and-replace flags, all false by default; ValueEquals
 * returns true only for the same type with all four flags equal, so null or another type gives
 * false.
 */
using System;

namespace Spreadsheet
{
    [Serializable]
    public class FindAndReplaceSettings
    {
        public bool SearchInCurrentSheet { get; set; }

        public bool LookInFormulas { get; set; }

        public bool MatchCase { get; set; }

        public bool MatchEntireCell { get; set; }

        public bool ValueEquals(object obj)
        {
            return obj is FindAndReplaceSettings otherFindAndReplaceSettings &&
                   otherFindAndReplaceSettings.SearchInCurrentSheet == SearchInCurrentSheet &&
                   otherFindAndReplaceSettings.LookInFormulas == LookInFormulas &&
                   otherFindAndReplaceSettings.MatchCase == MatchCase &&
                   otherFindAndReplaceSettings.MatchEntireCell == MatchEntireCell;
        }
    }
}
