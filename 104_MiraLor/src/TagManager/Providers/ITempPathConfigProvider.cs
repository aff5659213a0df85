/*
 * Contract deciding whether the package temp path should be used.
 */
namespace MiraLor.TagManager.Providers;

public interface ITempPathConfigProvider
{
    bool UsePackageTemp();
}
