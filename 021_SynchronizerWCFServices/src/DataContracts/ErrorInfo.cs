/*
 * Data contract for the title and message of a typed fault sent to context-menu clients.
 */
using System.Runtime.Serialization;

namespace Synchronizer.WCF.Services.DataContracts
{
    [DataContract]
    public class ErrorInfo
    {
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public string Message { get; set; }
    }
}
