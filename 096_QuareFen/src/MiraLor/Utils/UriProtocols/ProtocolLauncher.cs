/*
 * Starts other modules by launching custom URI schemes through Windows.System.Launcher. A module
 * value is mapped to its scheme name, and the arguments, formatted by ArgumentsBuilder, follow the
 * colon. The Launch overloads return the same task without exposing the success flag.
 */
using QuareFen.Modules;
using QuareFen.Windows.CommandLine;
using System;
using System.Threading.Tasks;
using Windows.System;

namespace MiraLor.Utils.UriProtocols
{
    public class ProtocolLauncher
    {
        public Task Launch(Modules module, params string[] args)
        {
            return LaunchWithResult(module, args);
        }

        /// <summary>
        /// This method is not async, so an unsupported module throws ArgumentException at the call
        /// rather than inside the returned task.
        /// </summary>
        public Task<bool> LaunchWithResult(Modules module, params string[] args)
        {
            switch (module)
            {
                case Modules.PdfExtra:
                    return LaunchWithResult("galletra-protocol", args);
                case Modules.Pdf:
                    return LaunchWithResult("officesuitepdfprotocol", args);
                case Modules.Documents:
                    return LaunchWithResult("mobidocs-protocol", args);
                case Modules.Slides:
                    return LaunchWithResult("mobislides-protocol", args);
                case Modules.Sheets:
                    return LaunchWithResult("taldetra-protocol", args);
                case Modules.Mail:
                    return LaunchWithResult("mobimail-protocol", args);
                case Modules.Drive:
                    return LaunchWithResult("telrezo-protocol", args);
                default:
                    throw new ArgumentException("Not supported module.");
            }
        }

        public Task Launch(string protocolName, params string[] args)
        {
            return LaunchWithResult(protocolName, args);
        }

        public async Task<bool> LaunchWithResult(string protocolName, params string[] args)
        {
            // With no arguments the URI is just the scheme followed by a colon, for example
            // "telrezo-protocol:".
            string formatedArgs = HasArguments(args) ? ArgumentsBuilder.FormatArguments(args) : string.Empty;
            // The result is Launcher's success flag. If the scheme and formatted arguments do not
            // form a valid absolute URI, the Uri constructor throws instead.
            return await Launcher.LaunchUriAsync(new Uri($"{protocolName}:{formatedArgs}"));
        }

        private bool HasArguments(string[] args)
        {
            // A null or empty array counts as no arguments.
            return args != null && args.Length != 0;
        }
    }
}
