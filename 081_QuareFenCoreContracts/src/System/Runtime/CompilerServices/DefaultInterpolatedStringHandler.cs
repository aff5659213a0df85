// Polyfill: .NET Framework 4.8 lacks this handler type, which the log handlers of
// QuareFen.Core.Contracts wrap; it builds the text with a StringBuilder. Being in the library,
// it is also what the compiler uses for every interpolated string of the library.
using System.Text;

namespace System.Runtime.CompilerServices
{
    [InterpolatedStringHandler]
    public ref struct DefaultInterpolatedStringHandler
    {
        private readonly StringBuilder builder;

        public DefaultInterpolatedStringHandler(int literalLength, int formattedCount)
        {
            builder = new StringBuilder(literalLength + formattedCount * 11);
        }

        public void AppendLiteral(string value)
        {
            builder.Append(value);
        }

        public void AppendFormatted<T>(T value, int alignment = 0, string format = null)
        {
            string text = value is IFormattable formattable ? formattable.ToString(format, null) : value?.ToString();
            text ??= string.Empty;
            // A positive alignment pads on the left, a negative one on the right.
            builder.Append(alignment >= 0 ? text.PadLeft(alignment) : text.PadRight(-alignment));
        }

        public override string ToString() => builder?.ToString() ?? string.Empty;

        public string ToStringAndClear()
        {
            string text = ToString();
            builder?.Clear();
            return text;
        }
    }
}
