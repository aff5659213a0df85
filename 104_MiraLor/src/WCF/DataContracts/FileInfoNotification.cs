/*
 * Data contract carrying one file's change details (account, key, name, operation count, and
 * deletion or rename flags with the prior name) to the service through its one-way Send operation.
 */
using System.Runtime.Serialization;

namespace MiraLor.WCF.DataContracts
{
    [DataContract]
    public class FileInfoNotification
    {
        [DataMember]
        public string Account { get; set; }
        [DataMember]
        public string FileKey { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public long OperationsCount { get; set; }
        [DataMember]
        public bool IsDeleted { get; set; }
        [DataMember]
        public bool IsRenamed { get; set; }
        [DataMember]
        public string OldName { get; set; }
    }
}
