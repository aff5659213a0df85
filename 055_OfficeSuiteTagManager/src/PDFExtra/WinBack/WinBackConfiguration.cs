/*
 * Holds the PDF Extra win back display settings as a data contract with fixed member names. It
 * offers a Default with the feature on, no gap between views, a 14 day expiry threshold, one view
 * per day, 50 views in total and a 15 day free trial threshold. Default is a single instance
 * created once, and its setters are public, so a change made through it is seen by every later
 * reader.
 */
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.PDFExtra.WinBack
{
    /// <summary>
    /// Describes the win back configuration.
    /// </summary>
    [DataContract(Name = "WinBackConfiguration", Namespace = "http://quarefen.com")]
    public class WinBackConfiguration
    {
        /// <summary>
        /// Used to keep a default configuration.
        /// </summary>
        public static WinBackConfiguration Default { get; } = new WinBackConfiguration
        {
            IsEnabled = true,
            DaysBetweenViews = 0,
            DaysBeforeExpirationThreshold = 14,
            MaxViewsPerDay = 1,
            MaxViews = 50,
            FreeTrialThresholdDays = 15
        };

        [DataMember(Name = "FreeTrialThresholdDays")]
        public int FreeTrialThresholdDays
        {
            get;
            set;
        }

        [DataMember(Name = "IsEnabled")]
        public bool IsEnabled
        {
            get;
            set;
        }

        [DataMember(Name = "DaysBeforeExpirationThreshold")]
        public int DaysBeforeExpirationThreshold
        {
            get;
            set;
        }

        [DataMember(Name = "DaysBetweenViews")]
        public int DaysBetweenViews
        {
            get;
            set;
        }

        [DataMember(Name = "MaxViews")]
        public int MaxViews
        {
            get;
            set;
        }

        [DataMember(Name = "MaxViewsPerDay")]
        public int MaxViewsPerDay
        {
            get;
            set;
        }
    }
}
