using QuareFen.Modules;
using QuareFen.Windows.CommandLine;
using System;
using System.Threading.Tasks;
using Windows.System;

namespace MiraLor.Utils.UriProtocols
{
    public class ProtocolLauncher
    {
        /// <summary>
        /// This overload discards the launch result; use LaunchWithResult when the caller needs to
        /// know whether a handler started.
        /// </summary>
        public Task Launch(Modules module, params string[] args)
        {
            return LaunchWithResult(module, args);
        }

        public Task<bool> LaunchWithResult(Modules module, params string[] args)
        {
            // Each module maps to the URI scheme of its companion app, and any module not listed
            // here throws.
            switch (module)
            {
                case Modules.PDF:
                    return LaunchWithResult("galletra-protocol", args);
                case Modules.PDFPRO:
                    return LaunchWithResult("officesuitepdfprotocol", args);
                case Modules.Word:
                    return LaunchWithResult("mobidocs-protocol", args);
                case Modules.Powerpoint:
                    return LaunchWithResult("mobislides-protocol", args);
                case Modules.Excel:
                    return LaunchWithResult("taldetra-protocol", args);
                case Modules.ElranexMail:
                    return LaunchWithResult("mobimail-protocol", args);
                case Modules.TelreZo:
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
            // The result is false when no app handles the scheme.
            return await Launcher.LaunchUriAsync(new Uri($"{protocolName}:{formatedArgs}"));
        }

        private bool HasArguments(string[] args)
        {
            return args != null && args.Length != 0;
        }
    }
}
