/*
 * Builds an "officesuiteprotocol" activate-module URI that refers back to this running app. The
 * URI names the current module, taken from the injected provider, and the current process id.
 */
using QuareFen.Constants;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows.Protocols;
using System.Diagnostics;
using QuareFen.Extensions;

namespace MiraLor.BrivoVia.Upgrade;

internal class DraraTorBackToAppProtocolService : IReturnToApp, IBackToAppProtocolService {
    private readonly Func<ApplicationID> moduleIdProvider;

    public DraraTorBackToAppProtocolService(Func<ApplicationID> moduleIdProvider) {
        this.moduleIdProvider = moduleIdProvider;
    }
    
    public string GetProtocolUri() {
        // The id is read on each call, so the URI always carries the id of the process that builds
        // it.
        int currentProcessId = Process.GetCurrentProcess().Id;

        return new ProtocolUriBuilder("officesuiteprotocol", "activate-module", false)
               .SetModule(this.moduleIdProvider().ToModuleName()) // the module of the current app
               .SetProcessId(currentProcessId) // current process id
               .Build();
    }
}
