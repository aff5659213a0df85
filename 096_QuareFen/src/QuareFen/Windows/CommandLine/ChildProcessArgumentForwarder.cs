using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace QuareFen.Windows.CommandLine
{
    /// <summary>
    /// Filters and re-quotes a host process's argument vector before it is
    /// forwarded to a child process. The switches the host consumes but the
    /// child must NOT see are supplied via the
    /// <paramref name="hostOnlySwitchNames"/> argument.
    /// </summary>
    public sealed class ChildProcessArgumentForwarder
    {
        private readonly HashSet<string> hostOnlySwitchNames;

        public ChildProcessArgumentForwarder(IEnumerable<string> hostOnlySwitchNames)
        {
            ArgumentNullException.ThrowIfNull(hostOnlySwitchNames);
            // Switch names are matched case-insensitively, like the parser, which lower-cases
            // keys.
            this.hostOnlySwitchNames = new HashSet<string>(hostOnlySwitchNames, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Removes any argument whose switch name is in the host-only set, with the value that
        /// follows it as a separate token. Other non-switch tokens (e.g. positional file paths)
        /// and unknown switches are preserved verbatim.
        /// </summary>
        public IReadOnlyList<string> FilterForwardable(IReadOnlyList<string> hostArguments)
        {
            ArgumentNullException.ThrowIfNull(hostArguments);

            var result = new List<string>(hostArguments.Count);
            for (int i = 0; i < hostArguments.Count; i++)
            {
                var arg = hostArguments[i];
                if (IsHostOnly(arg))
                {
                    // A switch given without '=' takes the next non-switch token as its value,
                    // as the parser does: an existing file given last stays a separate token.
                    if (arg.IndexOf("=", StringComparison.Ordinal) < 0
                        && i + 1 < hostArguments.Count
                        && (i + 1 < hostArguments.Count - 1 || !File.Exists(hostArguments[i + 1]))
                        && !hostArguments[i + 1].StartsWith("/", StringComparison.Ordinal))
                    {
                        i++;
                    }

                    continue;
                }

                result.Add(arg);
            }

            return result;
        }

        /// <summary>
        /// Joins the supplied arguments using the MSVC CRT quoting contract — i.e. wraps any
        /// argument containing whitespace, tabs, or quote characters in double quotes, doubles
        /// every backslash that precedes a quote (or a closing quote), and emits a single space
        /// between arguments. The resulting string round-trips cleanly through
        /// <c>CommandLineToArgvW</c>.
        /// </summary>
        public static string JoinQuoted(IEnumerable<string> arguments)
        {
            ArgumentNullException.ThrowIfNull(arguments);

            var builder = new StringBuilder();
            foreach (var arg in arguments)
            {
                if (builder.Length > 0)
                {
                    builder.Append(' ');
                }

                builder.Append(Quote(arg));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Single-argument form of <see cref="JoinQuoted"/>; matches the MSVC CRT contract.
        /// </summary>
        public static string Quote(string argument)
        {
            ArgumentNullException.ThrowIfNull(argument);

            // An empty argument falls through and becomes "", so it stays a separate argument.
            if (argument.Length > 0 && !ContainsWhitespaceOrQuote(argument))
            {
                return argument;
            }

            var builder = new StringBuilder();
            builder.Append('"');

            // Backslashes are counted rather than written at once, because how many to write
            // depends on whether a quote follows. For example, a\"b becomes "a\\\"b".
            int backslashRun = 0;
            foreach (var ch in argument)
            {
                if (ch == '\\')
                {
                    backslashRun++;
                    continue;
                }

                if (ch == '"')
                {
                    // Double any preceding backslashes plus the run, then escape the quote.
                    builder.Append('\\', (backslashRun * 2) + 1);
                    backslashRun = 0;
                    builder.Append('"');
                    continue;
                }

                // Backslashes that are not followed by a quote are literal and are written
                // unchanged.
                builder.Append('\\', backslashRun);
                backslashRun = 0;
                builder.Append(ch);
            }

            // Trailing backslashes must be doubled so the closing quote is not consumed.
            builder.Append('\\', backslashRun * 2);
            builder.Append('"');

            return builder.ToString();
        }

        private static bool ContainsWhitespaceOrQuote(string argument)
        {
            foreach (var ch in argument)
            {
                if (char.IsWhiteSpace(ch) || ch == '"')
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsHostOnly(string argument)
        {
            if (!argument.StartsWith("/", StringComparison.Ordinal))
            {
                return false;
            }

            int equalsIndex = argument.IndexOf("=", StringComparison.Ordinal);
            // For "/name=value" the name is the text between '/' and the first '='; a lone "/"
            // gives an empty name.
            var rawSwitchName = equalsIndex < 0
                ? argument.Substring("/".Length)
                : argument.Substring("/".Length, equalsIndex - "/".Length);

            return hostOnlySwitchNames.Contains(rawSwitchName);
        }
    }
}
