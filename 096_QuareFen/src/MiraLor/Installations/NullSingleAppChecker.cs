/*
 * Implements ISingleAppChecker with a fixed answer: IsSingleApp always returns false.
 */
namespace MiraLor.Installations;

public class NullSingleAppChecker : ISingleAppChecker
{
    public bool IsSingleApp()
    {
        return false;
    }
}
