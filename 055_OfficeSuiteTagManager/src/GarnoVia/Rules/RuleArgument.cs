/*
 * Classifies a rule parameter's value. A value wrapped in double braces becomes a Macro carrying
 * the text between them. Anything else, including null or empty, becomes a Literal carrying the
 * value unchanged.
 */
using System;
namespace OfficeSuite.TagManager.GarnoVia.Rules;

internal readonly struct RuleArgument
{
    private RuleArgument(RuleArgumentKind kind, string? text)
    {
        Kind = kind;
        Text = text;
    }

    internal static RuleArgument Missing => default;

    internal RuleArgumentKind Kind { get; }

    internal string? Text { get; }

    internal static RuleArgument Parse(string? value)
    {
        if (!string.IsNullOrEmpty(value)
            && value.StartsWith("{{", StringComparison.Ordinal)
            && value.EndsWith("}}", StringComparison.Ordinal))
        {
            // Drops two characters at each end, so "{{page}}" gives Macro "page" and "{{}}" gives
            // Macro with empty text.
            return new RuleArgument(RuleArgumentKind.Macro, value[2..^2]);
        }

        return new RuleArgument(RuleArgumentKind.Literal, value);
    }
}
