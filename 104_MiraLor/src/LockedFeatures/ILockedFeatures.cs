/*
 * Try-pattern lookup of a locked feature's view model by its feature id.
 */
namespace MiraLor.LockedFeatures
{
    public interface ILockedFeatures
    {
        bool TryGetFeature(string featureId, out LockedFeatureViewModel feature);
    }
}
