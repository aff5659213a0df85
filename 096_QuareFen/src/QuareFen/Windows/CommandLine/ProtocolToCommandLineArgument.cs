/*
 * Recognises when the application was started with a custom-protocol URI as its first argument,
 * and turns that URI's path into switch tokens of the form "/name" or "/name=value" for
 * ArgumentsParser. The parser first calls IsStartedByProtocol, then ToStartupArgs, then appends
 * the remaining original arguments after the generated tokens. Only the URI path segments are
 * used; the host, query and fragment are not read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareFen.Windows.CommandLine
{
    /// <summary>
    /// Provides functionality for using a protocol within command-line arguments.
    /// </summary>
    public class ProtocolToCommandLineArgument
    {
        /// <summary>
        /// Kept as given, not copied, and enumerated again on every check.
        /// </summary>
        private readonly IEnumerable<string> supportedProtocolsNames;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProtocolToCommandLineArgument"/> class.
        /// </summary>
        /// <param name="supportedProtocolsNames">The supported protocols names.</param>
        public ProtocolToCommandLineArgument(IEnumerable<string> supportedProtocolsNames)
        {
            this.supportedProtocolsNames = supportedProtocolsNames ?? throw new ArgumentNullException(nameof(supportedProtocolsNames));
        }

        public bool IsStartedByProtocol(string[] args, out Uri uri)
        {
            // The out value must be assigned before the short-circuit can skip TryCreate. If the
            // scheme is unsupported, uri still holds the parsed Uri even though the result is
            // false.
            uri = null;
            return this.HasArguments(args)
                   && this.SupportsProtocols()
                   && Uri.TryCreate(args[0], UriKind.Absolute, out uri)
                   && this.IsProtocolSupported(uri);
        }

        public List<string> ToStartupArgs(Uri uri)
        {
            List<string> args = new List<string>();
            foreach (string segment in uri.Segments)
            {
                // Segments keep their trailing '/', and the root segment is just "/". Trimming
                // makes the root empty so it gets skipped.
                string trimmedSegment = segment.Trim('/');

                if (string.IsNullOrEmpty(trimmedSegment))
                {
                    continue;
                }

                //impossible to send the / char with App protocol
                string argument = '/' + Uri.UnescapeDataString(trimmedSegment);

                argument = argument.TrimEnd(); // replace "file.docx " with "file.docx"

                int equalPos = argument.IndexOf("=", StringComparison.Ordinal);
                var equalLen = "=".Length;
                var quoteLen = "\"".Length;
                int quoteCharIndex = equalPos + equalLen;

                // The length test requires at least two characters after '=', so a lone quote such
                // as "/a=\"" is left as it is. Example: "/cloud-file-key=\"k1\"" has length 20 and
                // the quote at index 16, so the result is "/cloud-file-key=" plus Substring(17,
                // 2), which is "k1".
                if (equalPos >= 0 &&
                    argument.Length >= (quoteCharIndex + quoteLen + 1) &&
                    argument[quoteCharIndex] == '"' &&
                    argument[argument.Length - 1] == '"')
                {
                    //remove quotes at both ends of the value
                    argument =
                        argument.Substring(0, quoteCharIndex) +
                        argument.Substring(
                            quoteCharIndex + quoteLen,
                            argument.Length - 1 - quoteLen - quoteCharIndex);
                }

                args.Add(argument);
            }

            return args;
        }

        private bool IsProtocolSupported(Uri uri)
        {
            // Scheme names are compared ignoring case, and any one match is enough.
            return this.supportedProtocolsNames.Any(protocol => protocol.Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase));
        }

        private bool HasArguments(string[] args)
        {
            return args != null && args.Length != 0;
        }

        private bool SupportsProtocols()
        {
            return this.supportedProtocolsNames.Any();
        }
    }
}
