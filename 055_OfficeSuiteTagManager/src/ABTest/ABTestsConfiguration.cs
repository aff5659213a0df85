/*
 * Groups the view-mode and multiple-plans A/B test settings into one data contract, so both
 * serialize together under a single contract name and namespace.
 */
using OfficeSuite.TagManager.MultiplePlans;
using OfficeSuite.TagManager.ViewMode;
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.ABTest
{
    [DataContract(Name = "ABTestsConfiguration", Namespace = "http://quarefen.com")]
    public class ABTestsConfiguration
    {
        [DataMember(Name = "ViewMode")]
        public ViewModeConfiguration ViewMode { get; set; }

        [DataMember(Name = "MultiplePlans")]
        public MultiplePlansConfiguration MultiplePlans { get; set; }
    }
}
