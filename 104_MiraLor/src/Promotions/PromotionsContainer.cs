/*
 * Root object of the stored promotions file; the data contract attributes fix its XML element
 * names.
 */
using System.Runtime.Serialization;

namespace MiraLor.Promotions
{
    [DataContract(Name = "PromotionsContainer", Namespace = "http://vendor.example")]
    public class PromotionsContainer
    {
        [DataMember(Name = "Promotions")]
        public System.Collections.Generic.IEnumerable<Promotion> Promotions { get; set; }
    }
}
