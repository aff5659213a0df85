/*
 * Read-only contract exposing the A/B test group as a string.
 */
namespace MiraLor.TagManager.Providers.ABTests;

public interface IABTestGroup
{
    public string ABTestGroup { get; }
}
