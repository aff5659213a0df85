/*
 * Holds the sync root folder and account that GetUserData returns to the client.
 */
namespace Synchronizer.WCF.Contracts.DataContracts
{
    using System.Runtime.Serialization;

    [DataContract]
    public class Profile
    {
        [DataMember]
        public string SyncRoot { get; set; }
        
        [DataMember]
        public string Account { get; set; }
    }
}
