/*
 * Exposes manifest data: an optional service-host protocol name through a Try pattern, and the
 * window shortcut extensions it declares.
 */
using System.Collections.Generic;

namespace QuareFen.Windows.Appx;

public interface IAppxManifest
{
    bool TryGetServiceHostProtocolName(out string protocolName);
    IEnumerable<WindowsShortcutExtension> GetWindowShortcutExtensions();
}
