/*
 * Data-contract model of the mandatory login switch and its ABTestGroup, with a Default that has
 * mandatory login switched off.
 */
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.PDFExtra
{
    [DataContract(Namespace = "http://schemas.example", Name = "MandatoryLoginConfiguration")]
    public class MandatoryLoginConfiguration
    {
        [DataMember(Name = "IsEnabled")]
        public bool IsEnabled { get; set; }
        [DataMember(Name = "ABTestGroup")]
        public string ABTestGroup { get; set; }

        public static MandatoryLoginConfiguration Default
        {
            get
            {
                // A new instance is built per call, and ABTestGroup starts as a fixed group name
                // rather than null.
                var @default = new MandatoryLoginConfiguration
                {
                    IsEnabled = false,
                    ABTestGroup = "OptionalLoginGroup"
                };

                return @default;
            }
        }

    }
}
