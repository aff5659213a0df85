/*
 * Declares a single query: whether the one-step configuration should be used.
 */
using OfficeSuite.TagManager.OneStep;

namespace MiraLor.TagManager.Providers.InApps
{
    public interface IInAppsModeProvider
    {
        bool ShouldUseOneStepConfig();
    }
}
