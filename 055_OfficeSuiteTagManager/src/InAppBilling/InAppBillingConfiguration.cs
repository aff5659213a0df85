/*
 * Serializable in-app billing settings with two flags. The static presets supply values for when
 * no downloaded configuration is at hand, and the downloaders in this namespace produce the same
 * type from remote JSON.
 */
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.InAppBilling
{    
    [DataContract(Name = "InAppBillingConfiguration", Namespace = "http://quarefen.com")]
    public class InAppBillingConfiguration
    { 
        /// <summary>
        /// Each read builds a new instance, so a caller that changes the returned object does not
        /// alter later defaults.
        /// </summary>
        public static InAppBillingConfiguration Default
        {
            get
            {
                return new InAppBillingConfiguration
                {
                    IsEnabled = true,
                    ShouldSendUtmParameters = false
                };
            }
        }

        /// <summary>
        /// Holds the same values as Default, but is a separate preset that can be changed on its
        /// own.
        /// </summary>
        public static InAppBillingConfiguration DefaultPdfExtra
        {
            get
            {
                return new InAppBillingConfiguration
                {
                    IsEnabled = true,
                    ShouldSendUtmParameters = false
                };
            }
        }

        [DataMember(Name = "IsEnabled")]
        public bool IsEnabled { get; set; }
        
        [DataMember(Name = "ShouldSendUtmParameters")]
        public bool ShouldSendUtmParameters { get; set; }
    }
}
