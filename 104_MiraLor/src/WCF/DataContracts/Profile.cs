/*
 * Data contract returned by GetUserData, pairing an account with its SyncRoot string.
 */
using System.Runtime.Serialization;

namespace MiraLor.WCF.DataContracts
{
    [DataContract]
    public class Profile
    {
        [DataMember]
        public string SyncRoot { get; set; }
        [DataMember]
        public string Account { get; set; }
    }
}
