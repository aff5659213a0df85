using System;
using System.Collections.Generic;

namespace OfficeSuite.Translation;

/// <summary>
/// Matches supported languages by their ISO code alone, ignoring case and the shown name.
/// </summary>
public class SupportedLanguageComparer : IEqualityComparer<SupportedLanguage>
{
    public bool Equals(SupportedLanguage x, SupportedLanguage y)
        => string.Equals(x?.ISOCode, y?.ISOCode, StringComparison.OrdinalIgnoreCase);

    public int GetHashCode(SupportedLanguage obj)
        => StringComparer.OrdinalIgnoreCase.GetHashCode(obj?.ISOCode ?? string.Empty);
}
