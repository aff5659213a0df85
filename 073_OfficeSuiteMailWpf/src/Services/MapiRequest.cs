/*
 * Serializable data contract holding the argument strings sent in a MAPI service request.
 */
using System.Runtime.Serialization;

namespace OfficeSuite.Mail.Wpf.Services
{
    [DataContract]
    public class MapiRequest
    {
        [DataMember]
        public string[] Arguments { get; set; }
    }
}
