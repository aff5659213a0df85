/*
 * Exposes a single read-only PlansUrl string to its consumers.
 */
namespace MiraLor.OfficeSuiteUrl.PlansUrl
{
    public interface IPlansUrlProvider
    {
        string PlansUrl { get; }
    }
}
