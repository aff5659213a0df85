/*
 * Starts a companion app by launching a custom URI scheme through the Windows launcher. The module
 * overload maps each supported module to its scheme and hands off to the string overload. That
 * overload builds "scheme:arguments" and awaits the launch.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Modules;
using QuareFen.Windows.CommandLine;
using Windows.System;

namespace MiraLor.Utils.UriProtocols
{
    public class ProtocolLauncher
    {
        public Task Launch(Modules module, params string[] args)
        {
            switch (module)
            {
                case Modules.PDF:
                    return Launch("galletra-protocol", args);
                case Modules.PDF_ENTERPRISE:
                    return Launch("officesuitepdfprotocol", args);
                case Modules.WORD:
                    return Launch("mobidocs-protocol", args);
                case Modules.POINT:
                    return Launch("mobislides-protocol", args);
                case Modules.EXCEL:
                    return Launch("taldetra-protocol", args);
                case Modules.EMAIL:
                    return Launch("mobimail-protocol", args);
                case Modules.DRIVE:
                    return Launch("telrezo-protocol", args);
                // A module with no mapping throws before anything is launched.
                default: throw new ArgumentException("Not supported module.");
            }
        }

        public async Task Launch(string protocolName, params string[] args)
        {
            // Null or empty args give a bare scheme URI, such as "mobimail-protocol:". Otherwise
            // ArgumentsBuilder supplies the text after the colon.
            var arguments = HasArguments(args) ? ArgumentsBuilder.FormatArguments(args) : string.Empty;
            // The Uri constructor throws UriFormatException if the combined text is not a valid
            // URI.
            var successful = await Launcher.LaunchUriAsync(new Uri($"{protocolName}:{arguments}"));
        }

        private bool HasArguments(string[] args)
        {
            return args != null && args.Length != 0;
        }
    }
}
