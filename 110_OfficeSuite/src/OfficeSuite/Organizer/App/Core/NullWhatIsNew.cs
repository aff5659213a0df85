/*
 * A what's-new source that never looks anything up: whatever the language, it completes at once
 * with an empty URL and a true flag.
 */
using MiraLor.NewFeatures;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.App.Core
{
    public class NullWhatIsNew : WhatIsNewFeatures
    {
        public override Task<WhatIsNewResult> TryGetUrl(string language, CancellationToken cancellationToken)
        {
            return Task.FromResult(new WhatIsNewResult(string.Empty, true));
        }
    }
}
