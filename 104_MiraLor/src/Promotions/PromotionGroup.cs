/*
 * Promotion category serialised by DataContract under the contract name PayloadData.
 */
using System.Runtime.Serialization;


namespace MiraLor.Promotions
{
    [DataContract(Name = "PayloadData", Namespace = "http://quarefen.com")]
    public enum PromotionGroup
    {
        /// <summary>
        /// The EnumMember values are the exact strings the DataContract serializer writes and
        /// reads, so renaming them breaks existing payloads.
        /// </summary>
        [EnumMember(Value = "Promo")]
        Promo,
    
        [EnumMember(Value = "Engage")]
        Engage
    }
}
