using System.Collections.Generic;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.AppMode.Purchases
{
    /// <summary>
    /// A feature is supported when the account service lists it with the value "yes".
    /// </summary>
    public class FeatureVerifier
    {
        public bool IsFeatureSupported(string feature, IReadOnlyDictionary<string, string> features)
        {
            return feature != null && features != null
                && features.TryGetValue(feature, out string value) && value == FeaturesResultStatuses.Yes;
        }
    }
}
