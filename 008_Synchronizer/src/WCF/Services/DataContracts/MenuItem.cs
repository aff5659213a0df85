/*
 * Data exchanged with the context menu service: ErrorInfo is fault detail for a failed click; a
 * MenuItem's Id is sent back on click, and Icon holds optional image bytes.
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

    [DataContract]
    public class MenuItem
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public byte[] Icon { get; set; }
    }
}
