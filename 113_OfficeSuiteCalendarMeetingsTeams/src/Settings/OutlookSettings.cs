/*
 * Declares two data shapes mapped to JSON through Newtonsoft.Json attributes: a flat record of
 * text fields plus a numeric timestamp, and a set of policy flags and modes. Neither class has
 * behavior. Each JsonProperty name fixes the JSON key, so a C# property can be renamed without
 * changing what is read or written.
 */
namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    /// <summary>
    /// Every member is a plain auto-property with no validation. timestamp is the only non-string
    /// field, so a timestamp value that cannot be read as a number makes Newtonsoft.Json throw
    /// during deserialization.
    /// </summary>
    internal class OutlookRegistryData
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "name")]
        public string name
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "itemClass")]
        public string itemClass
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public string id
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "scope")]
        public string scope
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "parentSetting")]
        public string parentSetting
        {
            get;
            set;
        }
        
        [Newtonsoft.Json.JsonProperty(PropertyName = "secondaryKey")]
        public string secondaryKey
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "status")]
        public string status
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "type")]
        public string type
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "timestamp")]
        public long timestamp
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "metadata")]
        public string metadata
        {
            get;
            set;
        }
        
        [Newtonsoft.Json.JsonProperty(PropertyName = "value")]
        public string value
        {
            get;
            set;
        }

        /// <summary>
        /// Typed as string rather than bool, so callers receive text and must interpret it
        /// themselves.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "isFirstSync")]
        public string isFirstSync
        {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Every property is nullable, so a key absent from the JSON leaves null and callers can tell
    /// "not set" apart from false or 0.
    /// </summary>
    public class PolicySettings
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "allowOutlookAddin")]
        public bool? AllowOutlookAddin
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "allowPrivateMeetingScheduling")]
        public bool? AllowPrivateMeetingScheduling
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "allowPrivateMeetNow")]
        public bool? AllowPrivateMeetNow
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as a raw nullable int; no enum mapping is applied to the mode here.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "upgradePolicyMode")]
        public int? UpgradePolicyMode
        {
            get;
            set;
        }

        /// <summary>
        /// The C# name drops the "preferred" prefix of its JSON key, so the JSON must use
        /// preferredMeetingProviderForIslandsMode.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "preferredMeetingProviderForIslandsMode")]
        public int? MeetingProviderForIslandsMode
        {
            get;
            set;
        }
    }
}
