/*
 * Answers whether the app is installed as a single app.
 */
namespace MiraLor.Installations;

public interface ISingleAppChecker
{
    bool IsSingleApp();
}
