/*
 * Carries one change report for an account's file over WCF: the file's key and name, an operations
 * count, deleted and renamed flags, and the previous name.
 */
using System.Runtime.Serialization;

namespace MiraLor.WCF.DataContracts {
  [DataContract]
  public class FileInfoNotification {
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
