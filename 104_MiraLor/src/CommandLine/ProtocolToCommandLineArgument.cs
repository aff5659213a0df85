/*
 * Decides whether the process was started through a URI with a configured scheme, and turns that
 * URI's path into slash-prefixed startup arguments. IsStartedByProtocol joins the raw arguments,
 * parses them and checks the scheme, and the URI it outputs is the input ToStartupArgs expects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.CommandLine
{
    public class ProtocolToCommandLineArgument
    {
        private readonly IEnumerable<string> supportedProtocolsNames;

        public ProtocolToCommandLineArgument(IEnumerable<string> supportedProtocolsNames)
        {
            this.supportedProtocolsNames = supportedProtocolsNames;
        }
        public bool IsStartedByProtocol(string?[] args, out Uri? uri)
        {
            uri = null;
            return HasArguments(args) && SupportsProtocols() && Uri.TryCreate(string.Concat(args), UriKind.RelativeOrAbsolute, out uri) && IsProtocolSupported(uri);
        }

        public List<string> ToStartupArgs(Uri uri)
        {
            var extractArgsFromUri = new List<string>();

            foreach (var segment in uri.Segments)
            {
                var trimmedSegment = segment.Trim('/');

                if (!string.IsNullOrEmpty(trimmedSegment))
                {
                    var extractedArg = $"/{trimmedSegment}";

                    extractArgsFromUri.Add(Uri.UnescapeDataString(extractedArg));
                }
            }

            return extractArgsFromUri;
        }

        private bool IsProtocolSupported(Uri uri)
        {
            try
            {
                // Reading Scheme on a relative URI throws, so such input also reaches the catch
                // below and counts as unsupported.
                return supportedProtocolsNames.Any(protocol => protocol.Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase));
            }
            // supported protocols contains invalid protocol name
            catch
            {
                return false;
            }
        }

        private bool HasArguments(string?[] args)
        {
            return args != null && args.Length > 0;
        }

        private bool SupportsProtocols()
        {
            return supportedProtocolsNames.Any();
        }
    }
}
