/*
 * A back-to-app service whose protocol URI is always empty.
 */
using MiraLor.BrivoVia.Upgrade;

namespace SynchronizerApp.Upgrade;

internal class NullBackToAppProtocolService : IBackToAppProtocolService
{
    public string GetProtocolUri()
    {
        return string.Empty;
    }
}
