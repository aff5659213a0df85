using System;
using System.Collections.Generic;
using System.Linq;
#if __WINDOWS__
using Windows.ApplicationModel.Store.Preview;
using Windows.Networking.Connectivity;
#endif

namespace MiraLor.WindowsStore.Campaign
{
    /// <summary>
    /// Microsoft Store app campaign parameters parser.
    /// </summary>
    public class StoreCampaignParamsParser
    {
        private const char ParamsSeparator = '/';
        private const char PairSeparator = '=';
        private const string CampaignParamName = "camp";
        private const string MediaSourceParamName = "source";
        private const string MediumParamName = "medium";
        private const string ReferrerParamName = "ref";

        /// <summary>
        /// Tries to parse installation parameters.
        /// </summary>
        /// <param name="parameters">Parameters string.</param>
        /// <returns>CampaignParameters.</returns>
        public CampaignParameters Parse(string parameters)
        {
            if (!string.IsNullOrEmpty(parameters))
            {
                var parameterValues = Split(parameters);

                if (!parameterValues.TryGetValue(CampaignParamName, out string campaign))
                {
                    campaign = string.Empty;
                }

                if (!parameterValues.TryGetValue(ReferrerParamName, out string referrer))
                {
                    referrer = string.Empty;
                }

                if (!parameterValues.TryGetValue(MediaSourceParamName, out string source))
                {
                    source = string.Empty;
                }

                if (!parameterValues.TryGetValue(MediumParamName, out string medium))
                {
                    medium = string.Empty;
                }

                var campaignParameters = new CampaignParameters(campaign, referrer, source, medium);

                if (!string.IsNullOrEmpty(parameters) && campaignParameters.IsEmpty())
                {
                    campaignParameters = new CampaignParameters(parameters);
                }

                return campaignParameters;
            }
            else
            {
                return new CampaignParameters(string.Empty, string.Empty, string.Empty, string.Empty);
            }
        }

        private Dictionary<string, string> Split(string parameters)
        {
            var parameterValues = new Dictionary<string, string>();
            if (parameters.StartsWith(ParamsSeparator.ToString()))
            {
                var pairs = parameters.Split(
                    new[] { ParamsSeparator },
                    StringSplitOptions.None);

                foreach (var pair in pairs)
                {
                    var keyValue = pair.Split(
                        new[] { PairSeparator },
                        StringSplitOptions.None);

                    if (keyValue.Length == 2)
                    {
                        parameterValues[keyValue.First()] = keyValue.Last();
                    }
                }
            }

            return parameterValues;
        }
    }
}
