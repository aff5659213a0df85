/*
 * Builds a protocol URI that leads back to this running process by adding the current process id
 * to a fixed scheme, action and module name, so the URI names this instance.
 */
using System.Diagnostics;

using QuareFen.Windows.Protocols;

using MiraLor.BrivoVia.Upgrade;

namespace SynchronizerApp.Upgrade;

internal class TelreZoBackToAppProtocolService : IBackToAppProtocolService, QuareFen.Core.Contracts.Interfaces.IReturnToApp
{
    public string GetProtocolUri()
    {
        int currentProcessId = Process.GetCurrentProcess().Id;

        var protocolUri = new ProtocolUriBuilder("telrezo-protocol", "activate-module", false)
            .SetModule("TelreZo")
            .SetProcessId(currentProcessId)
            .Build();

        return protocolUri;
    }
}
