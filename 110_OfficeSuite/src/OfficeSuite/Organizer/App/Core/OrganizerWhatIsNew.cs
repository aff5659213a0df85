/*
 * Supplies this product's what's-new URL lookup by passing the fixed product name, plus the
 * caller's language and token, to the base class's shared lookup.
 */
namespace OfficeSuite.Organizer.App.Core 
{
    using MiraLor.NewFeatures;
    using System.Threading;
    using System.Threading.Tasks;

    public class OrganizerWhatIsNew : WhatIsNewFeatures
    {
        private const string OrganizerProductName = "mail";

        public override Task<WhatIsNewResult> TryGetUrl(string language, CancellationToken cancellationToken)
        {
            return TryGetUrlCore(OrganizerProductName, language, cancellationToken);
        }
    }
}
