/*
 * Exposes the UI language details as a property that can be read and set.
 */
using OfficeSuite.Settings;

namespace MiraLor.Localization
{
public interface ILanguageSettings
{
    IUILanguageDetails LanguageDetails { get; set; }
}
}
