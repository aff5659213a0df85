/*
 * Declares a contract that turns a resource name into localized text.
 */
namespace MiraLor.Localization;

public interface ILocalization
{
    string Localize(string resName);
}
