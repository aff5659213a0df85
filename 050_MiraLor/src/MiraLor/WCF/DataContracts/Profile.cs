/*
 * Carries an account and its SyncRoot value over WCF, returned by GetUserData.
 */
using System.Runtime.Serialization;

namespace MiraLor.WCF.DataContracts {
  [DataContract]
  public class Profile {
    [DataMember]
    public string SyncRoot { get; set; }
    [DataMember]
    public string Account { get; set; }
  }
}
