/*
 * Implements IABTestGroup with a group name fixed at string.Empty, which is never reassigned.
 */
using MiraLor.TagManager.Providers.ABTests;

namespace MiraLor.ABTests
{
    public class NullABTestGroup : IABTestGroup
    {
        public string ABTestGroup { get; } = string.Empty;
    }
}
