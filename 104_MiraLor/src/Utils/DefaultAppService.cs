/*
 * Opens the system Default Apps settings page, pointed at this application when it can be
 * identified. Packaged installs name the app by package family name and app name; other installs
 * look for the name under RegisteredApplications in the machine hive, then the user hive. If no
 * match is found, the plain settings page opens.
 */
namespace MiraLor.Utils;

using System;
using System.Diagnostics;
using Microsoft.Win32;
using QuareFen.Core;
using QuareFen.Windows;

public class DefaultAppService
{
    public void SetDefaultApp(string registeredAppName)
    {
        var uriProtocol = "ms-settings:defaultapps";

        if (DeploymentTypeDetector.DeploymentType.IsPackage())
        {
            var packageFamilyName = MSPackage.Current.Id.FamilyName;
            // The family name and app name are joined with "!" and escaped as one query value.
            uriProtocol += $"?registeredAUMID={Uri.EscapeDataString(packageFamilyName + "!" + registeredAppName)}";
        }
        else
        {
            // We have two RegisteredApplications: one in one the LocalMachine registry and the other one in the CurrentUser registry
            if (registeredAppName != null)
            {
                // The machine hive is checked first, so an app registered in both hives is opened
                // with registeredAppMachine.
                if (this.IsAppRegistered(RegistryHive.LocalMachine, registeredAppName))
                {
                    // Escaping keeps spaces valid in the URI; "My App" becomes "My%20App".
                    uriProtocol += $"?registeredAppMachine={Uri.EscapeDataString(registeredAppName)}";
                }
                else if (this.IsAppRegistered(RegistryHive.CurrentUser, registeredAppName))
                {
                    uriProtocol += $"?registeredAppUser={Uri.EscapeDataString(registeredAppName)}";
                }
            }
        }

        // UseShellExecute is required to open an ms-settings URI rather than start an executable
        // file.
        var psi = new ProcessStartInfo
        {
            FileName = uriProtocol,
            UseShellExecute = true
        };

        Process.Start(psi);
    }

    private bool IsAppRegistered(RegistryHive root, string registeredAppName)
    {
        var registeredAppsKey = @"SOFTWARE\RegisteredApplications";

        // Only the presence of the value matters; the value read is discarded.
        if (RegistryStore.TryReadRegistry(root, registeredAppsKey, registeredAppName, out string _, RegistryView.Default))
        {
            return true;
        }

        return false;
    }
}
