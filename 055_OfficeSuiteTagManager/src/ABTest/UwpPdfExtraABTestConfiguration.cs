/*
 * Data contract that wraps a store in-app configuration and serializes it under the contract name
 * ABTestsConfiguration.
 */
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.ABTest
{
    [DataContract(Name = "ABTestsConfiguration", Namespace = "http://quarefen.com")]
    public class UwpPdfExtraABTestConfiguration
    {
        [DataMember(Name = "InAppConfiguration")]
        public StoreInAppConfiguration InAppConfiguration { get; set; }
    }
}
