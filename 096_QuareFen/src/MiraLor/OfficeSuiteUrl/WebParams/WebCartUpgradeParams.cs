/*
 * Adds a back-to-app protocol name and a required cart version to the cart upgrade parameters; the
 * protected copy constructor used by record with-expressions copies both, and SetsRequiredMembers
 * lets it compile without initializers.
 */
using System.Diagnostics.CodeAnalysis;

namespace MiraLor.OfficeSuiteUrl.WebParams
{
    public record WebCartUpgradeParams : CartUpgradeParams
    {
        public string? BackToAppProtocolName { get; init; }
        public required string CartVersion { get; init; }

        [SetsRequiredMembers]
        protected WebCartUpgradeParams(WebCartUpgradeParams original) : base(original)
        {
            BackToAppProtocolName = original.BackToAppProtocolName;
            CartVersion = original.CartVersion;
        }

        public WebCartUpgradeParams()
        {
        }
    }
}
