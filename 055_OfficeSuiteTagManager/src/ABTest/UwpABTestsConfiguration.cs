/*
 * Data-contract root for A/B test settings; its single serialized member, ViewMode, holds the
 * view-mode configuration.
 */
using OfficeSuite.TagManager.ViewMode;
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.ABTest
{
    [DataContract(Name = "ABTestsConfiguration", Namespace = "http://quarefen.com")]
    public class UwpABTestsConfiguration
    {
        [DataMember(Name = "ViewMode")]
        public UwpViewModeConfiguration ViewMode { get; set; }
    }
}
