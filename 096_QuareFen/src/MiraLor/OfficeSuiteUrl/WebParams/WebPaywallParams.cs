/*
 * Carries the paywall URL, app language, back-to-app protocol name and MtmSetup on top of the
 * common payment parameters, all required at creation. The protected copy constructor, called by
 * record with-expressions, copies the base and then all four, with SetsRequiredMembers so it needs
 * no initializers.
 */
using System.Diagnostics.CodeAnalysis;
using MiraLor.Cloud;

namespace MiraLor.OfficeSuiteUrl.WebParams
{
    public record WebPaywallParams : PaymentCommonParams
    {
        public required string PaywallUrl { get; init; }
        public required string AppLanguage { get; init; }
        public required string BackToAppProtocolName { get; init; }
        public required MtmSetup MtmSetup { get; init; }

        [SetsRequiredMembers]
        protected WebPaywallParams(WebPaywallParams original) : base(original)
        {
            PaywallUrl = original.PaywallUrl;
            AppLanguage = original.AppLanguage;
            BackToAppProtocolName = original.BackToAppProtocolName;
            MtmSetup = original.MtmSetup;
        }

        public WebPaywallParams()
        {
        }
    }
}
