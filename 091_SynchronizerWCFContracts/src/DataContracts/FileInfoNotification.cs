/*
 * Carries one file-change notice to the service through the one-way Send operation; each property
 * is a data member, so any of them may arrive unset, as null, false or zero.
 */
namespace Synchronizer.WCF.Contracts.DataContracts
{
    using System.Runtime.Serialization;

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

        /// <summary>
        /// Set alongside IsRenamed; for a notice that is not a rename it is left null unless the
        /// sender fills it.
        /// </summary>
        [DataMember]
        public string OldName { get; set; }
    }
}
