/*
 * Debug-level interpolated string handler: the constructor asks the logger IsEnabled(Debug) and
 * builds InnerHandler only when that is true. A false isEnabled makes the compiler skip all Append
 * calls, so disabled messages are never formatted; otherwise the pieces accumulate and
 * GetFormattedText returns the text.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace QuareFen.Core.Contracts.Interfaces;

[InterpolatedStringHandler]
public ref struct LogDebugInterpolatedStringHandler
{
    public readonly LogLevel Level;
    public DefaultInterpolatedStringHandler InnerHandler;

    public LogDebugInterpolatedStringHandler(
        int literalLength,
        int formattedCount,
        ILogger logger,
        out bool isEnabled)
    {
        // Disabled handlers keep this default builder, since the branch below is skipped.
        InnerHandler = default;

        Level = LogLevel.Debug;
        isEnabled = logger.IsEnabled(Level);
        IsEnabled = isEnabled;
        if (IsEnabled)
        {
            InnerHandler = new DefaultInterpolatedStringHandler(literalLength, formattedCount);
        }
    }

    public bool IsEnabled { get; }

    public void AppendLiteral([ConstantExpected] string s)
    {
        InnerHandler.AppendLiteral(s);
    }

    public void AppendFormatted<T>(T t, int alignment = 0, string? format = null)
    {
        InnerHandler.AppendFormatted(t, alignment, format);
    }

    public string GetFormattedText()
    {
        return InnerHandler.ToString();
    }
}
