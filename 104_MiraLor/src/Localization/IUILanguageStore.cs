/*
 * Gets and sets the UI display language; setting it returns a bool result.
 */
using QuareFen.Wpf;

namespace MiraLor.Localization;

public interface IUILanguageStore
{
    DisplayLanguageDetails GetLanguage();

    bool SetLanguage(DisplayLanguageDetails language);
}
