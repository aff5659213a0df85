/*
 * An ISingleAppChecker that always answers false to IsSingleApp.
 */
namespace MiraLor.Installations
{
    public class NullSingleAppChecker : ISingleAppChecker
    {
        public bool IsSingleApp()
        {
            return false;
        }
    }
}
