/*
 * Names a synced file by account, key and path, as returned by both lookup operations.
 */
using System.Runtime.Serialization;

namespace MiraLor.WCF.DataContracts {
  [DataContract]
  public class SyncedFile {
    [DataMember]
    public string Account { get; set; }

    [DataMember]
    public string Key { get; set; }

    [DataMember]
    public string Path { get; set; }
  }
}
