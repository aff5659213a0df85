/*
 * Data contract for a synced file's account, key and path, returned by both GetSyncedFile lookups.
 */
using System.Runtime.Serialization;

namespace MiraLor.WCF.DataContracts
{
    [DataContract]
    public class SyncedFile
    {
        [DataMember]
        public string Account { get; set; }
        [DataMember]
        public string Key { get; set; }
        [DataMember]
        public string Path { get; set; }
    }
}
