/*
 * Decides whether the running packaged app is the effective default handler for a file extension.
 * The shell association API gives the handler name for the extension, and that name is then used
 * as a subkey under HKEY_CLASSES_ROOT. Its shell\open values must name this package, or one of its
 * optional packages, and this process's executable, and its command key must hold a non-blank
 * DelegateExecute value. All three checks must pass, and any exception on the way yields false.
 */
namespace MiraLor.WindowsStore;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using QuareFen.Core;
using QuareFen.Windows;
using MiraLor.Utils;
using ShellObjects;

public class PackageFileAssociationChecker : IFileAssociationChecker
{
#pragma warning disable CA1031
    public bool IsDefaultProgram(string fileExtension)
    {
        // A blank or whitespace-only extension also throws ArgumentNullException, and since this
        // check sits outside the try, the exception reaches the caller.
        if (string.IsNullOrWhiteSpace(fileExtension))
        {
            throw new ArgumentNullException(nameof(fileExtension));
        }

        try
        {
            string subKey = this.GetAssociatedAppRegistrySubKey(fileExtension);

            // The && operator short-circuits, so once one check fails the later registry reads are
            // skipped.
            if (this.IsPackageRegisteredAsDefault(subKey)
                && this.IsExeRegisteredAsDefault(subKey)
                && this.CommandExists(subKey))
            {
                return true;
            }
        }
        catch (Exception)
        {
            return false;
        }

        return false;
    }

    private string GetAssociatedAppRegistrySubKey(string fileExtension)
    {
        ApplicationAssociationRegistration registration = new ApplicationAssociationRegistration();

        // AL_EFFECTIVE asks for the handler currently in effect for the extension, and the
        // returned name is the key path the other methods read under HKEY_CLASSES_ROOT.
        registration.QueryCurrentDefault(
            fileExtension,
            ASSOCIATIONTYPE.AT_FILEEXTENSION,
            ASSOCIATIONLEVEL.AL_EFFECTIVE,
            out var defaultHandler);

        return defaultHandler;
    }

    private string GetPackageIdFromRegistry(string associationSubKey)
    {
        var openSubKey = associationSubKey + @"\shell\open";

        if (!RegistryStore.TryReadRegistry<string>(
                Microsoft.Win32.RegistryHive.ClassesRoot,
                openSubKey,
                "PackageId",
                out var packageId))
        {
            // A missing value becomes null, which then fails the package id comparison in
            // IsPackageRegisteredAsDefault.
            packageId = null;
        }

        return packageId;
    }

    private string GetRelativeExecutableFromRegistry(string associationSubKey)
    {
        var openSubKey = associationSubKey + @"\shell\open";

        if (!RegistryStore.TryReadRegistry<string>(
                Microsoft.Win32.RegistryHive.ClassesRoot,
                openSubKey,
                "PackageRelativeExecutable",
                out var packageRelativeExecutable))
        {
            packageRelativeExecutable = null;
        }

        return packageRelativeExecutable;
    }

    private string GetCommandFromRegistry(string associationSubKey)
    {
        var commandSubKey = associationSubKey + @"\shell\open\command";

        if (!RegistryStore.TryReadRegistry<string>(
                Microsoft.Win32.RegistryHive.ClassesRoot,
                commandSubKey,
                "DelegateExecute",
                out var command))
        {
            command = null;
        }

        return command;
    }

    private bool IsPackageRegisteredAsDefault(string associationSubKey)
    {
        var registryPackageId = this.GetPackageIdFromRegistry(associationSubKey);
        var package = MSPackage.Current;

        var fullPackageName = package.Id.FullName;

        var isMainPackage = registryPackageId == fullPackageName;

        if (!isMainPackage)
        {
            // When the main package's full name does not match, any optional package with that
            // exact full name also counts.
            isMainPackage = package.GetOptionalPackages().Any(p => p.Id.FullName == registryPackageId);
        }

        return isMainPackage;
    }

    private bool IsExeRegisteredAsDefault(string associationSubKey)
    {
        var registryExeRelativePath = this.GetRelativeExecutableFromRegistry(associationSubKey);
        var thisExeFileName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);

        // Only file names are compared, so a folder inside the package is ignored: "bin\App.exe"
        // matches "App.exe". The string comparison is case-sensitive, and a missing registry value
        // gives null, which does not match.
        return Path.GetFileName(registryExeRelativePath) == thisExeFileName;
    }

    private bool CommandExists(string associationSubKey)
    {
        // Only the presence of a non-blank DelegateExecute value is checked; its content is not.
        return !string.IsNullOrWhiteSpace(this.GetCommandFromRegistry(associationSubKey));
    }
}
