using System;

namespace OfficeSuite.Translation;

/// <summary>
/// Raised when the chosen language changes, with the language chosen before and the one chosen now.
/// </summary>
public class SupportedLanguageChangedEventArgs : EventArgs
{
    public SupportedLanguageChangedEventArgs(SupportedLanguage oldLanguage, SupportedLanguage newLanguage)
    {
        OldLanguage = oldLanguage;
        NewLanguage = newLanguage;
    }

    public SupportedLanguage OldLanguage { get; }
    public SupportedLanguage NewLanguage { get; }
}
