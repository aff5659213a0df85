/*
 * Contract returning the featured in-app as a single string.
 */
namespace MiraLor.TagManager.Providers.InApps;

public interface IFeaturedInApp
{
    string GetFeaturedInApp();
}
