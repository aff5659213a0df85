using System.Threading;
using OfficeSuite.TagManager.GarnoVia.Rules;

namespace OfficeSuite.TagManager.GarnoVia.Types;

public sealed partial class TagManagerProxy
{
    /// <summary>
    /// Stops adopting releases and raising <see cref="Changed"/>, detaches from the rules source
    /// and ends the source this proxy owns. A second call does nothing.
    /// </summary>
    public void Dispose()
    {
        if (Interlocked.Exchange(ref disposed, 1) != 0)
        {
            return;
        }

        ITagManagerRulesSource source = rules.Value;
        source.Published -= OnPublished;
        source.LoadFailed -= OnLoadFailed;
        rules.Dispose();
    }
}
