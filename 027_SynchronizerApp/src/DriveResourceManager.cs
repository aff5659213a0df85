/*
 * Exposes the DriveStrings resources through the shared resource-manager base, so reading or
 * setting its culture reads or sets the culture of DriveStrings itself.
 */
using System.Globalization;
using System.Resources;
using QuareFen.Core;
using Synchronizer.Localization.Resources;

namespace SynchronizerApp;

public class DriveResourceManager : ResourceManagerBase {
    public override CultureInfo CultureInfo {
        get => DriveStrings.Culture;
        set => DriveStrings.Culture = value;
    }

    protected override ResourceManager ResourceManager => DriveStrings.ResourceManager;
}
