using System;

namespace QuareFen.Globalization;

/// <summary>
/// Matches a typed text against a name when all its letters appear in the name in the same order, case aside.
/// </summary>
public static class FuzzySearch
{
    /// <summary>
    /// The score grows with each matched letter, more for one that follows the previous match or starts a word,
    /// and shrinks with each letter of the name that is skipped.
    /// </summary>
    public static bool FuzzyMatch(string pattern, string text, out int score)
    {
        score = 0;
        if (string.IsNullOrEmpty(pattern) || string.IsNullOrEmpty(text))
        {
            return false;
        }

        var patternIndex = 0;
        var previousMatch = -2;
        for (var textIndex = 0; textIndex < text.Length && patternIndex < pattern.Length; textIndex++)
        {
            if (char.ToUpperInvariant(text[textIndex]) != char.ToUpperInvariant(pattern[patternIndex]))
            {
                score--;
                continue;
            }

            score += 1;
            if (previousMatch == textIndex - 1)
            {
                score += 5;
            }

            if (textIndex == 0 || !char.IsLetterOrDigit(text[textIndex - 1]))
            {
                score += 10;
            }

            previousMatch = textIndex;
            patternIndex++;
        }

        return patternIndex == pattern.Length;
    }
}
