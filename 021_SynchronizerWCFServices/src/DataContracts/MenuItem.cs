/*
 * Data contract for one context-menu entry: the Id that ClickMenuItem dispatches on, its text and
 * its PNG icon bytes.
 */
using System.Runtime.Serialization;

namespace Synchronizer.WCF.Services.DataContracts
{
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
