/*
 * Holds the rate-dialog settings in the form the rest of the code uses, serializable with
 * DataContractSerializer.
 */
using System;
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.RateProduct
{
    [DataContract(Name = "UwpRateProductConfiguration", Namespace = "http://vendor.example")]
    public class UwpRateProductConfiguration 
    {
        /// <summary>
        /// Each DataMember name comes from nameof, so renaming a property also changes its
        /// serialized name.
        /// </summary>
        [DataMember(Name = nameof(RatingDialogEnabled))]
        public bool RatingDialogEnabled { get; set; }

        [DataMember(Name = nameof(MaxViews))]
        public int MaxViews { get; set; }

        [DataMember(Name = nameof(MinNumberOfLaunches))]
        public int MinNumberOfLaunches { get; set; }

        [DataMember(Name = nameof(MinNumberOfDaysSinceFirstLaunch))]
        public int MinNumberOfDaysSinceFirstLaunch { get; set; }
        [DataMember(Name = nameof(RateDialogForcedVersion))]
        public Version RateDialogForcedVersion { get; set; }

        /// <summary>
        /// Builds a new instance on every access, so a caller that edits its copy never changes the
        /// defaults another caller sees; no forced version is set.
        /// </summary>
        public static UwpRateProductConfiguration Default => new UwpRateProductConfiguration
        {
            RateDialogForcedVersion = null ,
            MaxViews = 5,
            MinNumberOfDaysSinceFirstLaunch = 3,
            MinNumberOfLaunches = 3,
            RatingDialogEnabled = true,
        };
    }
}
