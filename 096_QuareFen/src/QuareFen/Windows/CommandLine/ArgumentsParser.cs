using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows.CommandLine
{
    /// <summary>
    /// Provides functionality for parsing command-line arguments.
    /// </summary>
    public class ArgumentsParser
    {
        private readonly ProtocolToCommandLineArgument protocolToCmdArgs;
        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArgumentsParser"/> class.
        /// </summary>
        public ArgumentsParser(ILogger logger) : this(Array.Empty<string>(), logger)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArgumentsParser"/> class that supports custom protocols.
        /// Command line arguments are read from a custom protocol.
        /// </summary>
        /// <param name="protocolsNames">The custom protocols supported by this application.</param>
        public ArgumentsParser(IEnumerable<string> protocolsNames, ILogger logger)
        {
            this.protocolToCmdArgs = new ProtocolToCommandLineArgument(protocolsNames);
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Parses the startup arguments.
        /// </summary>
        /// <param name="args">The startup arguments.</param>
        /// <returns>The dictionary containing the parsed arguments.</returns>
        public virtual Dictionary<string, string> Parse(string[] args)
        {
            Dictionary<string, string> parameterDict;

            // For a protocol link the first argument is the URI; its path segments become switches
            // and the remaining arguments are appended after them.
            if (this.protocolToCmdArgs.IsStartedByProtocol(args, out Uri uri))
            {
                // Actual parameters are read in a different format.
                var fileArgs = this.protocolToCmdArgs.ToStartupArgs(uri);
                fileArgs.AddRange(args.Skip(1));
                parameterDict = this.ParseCore(fileArgs.ToArray());
            }
            else
            {
                parameterDict = this.ParseCore(args);
            }

            return parameterDict;
        }

        private Dictionary<string, string> ParseCore(string[] args)
        {
            // Collects the raw arguments only for the log line below.
            StringBuilder argsBuilder = new StringBuilder();
            var result = new Dictionary<string, string>();
            if (args != null)
            {
                for (var i = 0; i < args.Length; i++)
                {
                    var arg = args[i];

                    argsBuilder.Append(' ');
                    argsBuilder.Append(arg);

                    // Tokens that do not start with '/' are taken as the file to open; when there
                    // are several, the last one wins.
                    if (arg.StartsWith("/"))
                    {
                        if (arg.Contains("="))
                        {
                            var indexOfEgualSign = arg.IndexOf("=");
                            var switchStart = "/".Length;

                            // The length is indexOfEgualSign - 1 because the leading '/' is
                            // skipped, e.g. "/key=v" has '=' at 4 and gives "key". Keys are
                            // lower-cased, values are kept as given.
                            var key = arg.Substring(switchStart, indexOfEgualSign - 1).ToLower();

                            var valueStart = indexOfEgualSign + "=".Length;

                            var value = arg.Substring(valueStart);

                            // A repeated switch overwrites the earlier value.
                            result[key] = value;
                        }
                        else
                        {
                            var key = arg.Substring(1).ToLower();

                            var value = string.Empty;
                            if (i < args.Length - 1)
                            {
                                var maybeArg = args[i + 1];

                                // A following token becomes the value only if it is not the final
                                // token or it is not an existing file; an existing file given last
                                // stays a separate token even when its path starts with '/'.
                                if ((i + 1 < args.Length - 1) ||
                                    (!File.Exists(maybeArg)))//if is the file, and is the last one, it might start with "/"
                                {
                                    if (!maybeArg.StartsWith("/"))
                                    {
                                        value = maybeArg;
                                        i++;
                                    }
                                }
                            }

                            // A switch with no value maps to an empty string, so callers test with
                            // ContainsKey.
                            result[key] = value;
                        }
                    }
                    else
                    {
                        result["open-file"] = arg;
                        continue;
                    }
                }
            }

            // Every argument is logged, including account ids and exchange codes.
            logger.LogInfo($"App start parameters:{argsBuilder}");

            return result;
        }
    }
}
