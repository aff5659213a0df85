/*
 * Serializable pair of an alias string and its status.
 */
using System;

namespace OfficeSuite.BrivoVia.Data
{
    [Serializable]
    public class AliasInfo
    {
        public string Alias { get; set; }
        public AliasStatusType Status { get; set; }
    }
}
