/*
 * Returns a OneStepConfiguration and also inherits the members of IChangeable.
 */
using OfficeSuite.TagManager.OneStep;

namespace MiraLor.TagManager.Providers.InApps
{
    public interface IOneStepConfigProvider : IChangeable
    {
        OneStepConfiguration GetOneStepConfig();
    }
}
