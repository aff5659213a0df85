/*
 * Describes the JSON shape of the trial settings; the JSON keys use the same long names as the
 * properties, and both are Required.Always, so a missing or null key fails deserialization.
 */
using System;

using Newtonsoft.Json;

namespace OfficeSuite.TagManager.Trial
{
    [Serializable]
    public class TrialJsonConfig
    {
        [JsonProperty(PropertyName = "IsTrialEnabled_TrueOrFalse", Required = Required.Always)]
        public bool IsTrialEnabled_TrueOrFalse
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "StartTrialFirstDisplay_MinutesAfterStartUp", Required = Required.Always)]
        public int StartTrialFirstDisplay_MinutesAfterStartUp
        {
            get;
            set;
        }
    }
}
