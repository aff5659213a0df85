/*
 * Reports, as a boolean, whether the single-app condition holds.
 */
namespace MiraLor.Installations
{
    public interface ISingleAppChecker
    {
        bool IsSingleApp();
    }
}
