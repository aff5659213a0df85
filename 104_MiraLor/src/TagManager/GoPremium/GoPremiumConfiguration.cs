using System.Runtime.Serialization;

namespace MiraLor.TagManager.GoPremium
{
    /// <summary>
    /// The DataContract and DataMember names fix the serialized form independent of the C# names.
    /// </summary>
    [DataContract(Name = "GoPremiumConfiguration", Namespace = "http://vendor.example")]
    public class GoPremiumConfiguration
    {
        /// <summary>
        /// Builds a new instance on every read, so callers can modify it freely. The defaults turn
        /// the dialog off.
        /// </summary>
        public static GoPremiumConfiguration Default
        {
            get =>
                new GoPremiumConfiguration
                {
                    DisplayDialog = false,
                    FrequencyPeriodInMinutes = 0,
                    MaxViews = 0
                };
        }

        [DataMember(Name = "DisplayDialog")]
        public bool DisplayDialog { get; set; }

        [DataMember(Name = "FrequencyPeriodInMinutes")]
        public int FrequencyPeriodInMinutes { get; set; }

        [DataMember(Name = "MaxViews")]
        public int MaxViews { get; set; }
    }
}
