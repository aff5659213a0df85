namespace MiraLor.Utils;

using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using QuareFen.Core;
using QuareFen.Windows;
using ShellObjects;

/// <summary>
/// Checks whether this desktop program is the effective default handler for a file extension: the
/// shell's handler for it opens files with this program's executable.
/// </summary>
public class WpfFileAssociationChecker : IFileAssociationChecker
{
    /// <summary>
    /// Any failure to read the association counts as "not default".
    /// </summary>
    public bool IsDefaultProgram(string fileExtension)
    {
        if (string.IsNullOrWhiteSpace(fileExtension))
        {
            throw new ArgumentNullException(nameof(fileExtension));
        }

        try
        {
            new ApplicationAssociationRegistration().QueryCurrentDefault(
                fileExtension,
                ASSOCIATIONTYPE.AT_FILEEXTENSION,
                ASSOCIATIONLEVEL.AL_EFFECTIVE,
                out var progId);

            if (!RegistryStore.TryReadRegistry<string>(RegistryHive.ClassesRoot, progId + @"\shell\open\command", string.Empty, out var command)
                || string.IsNullOrWhiteSpace(command))
            {
                return false;
            }

            string thisExeFileName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
            return command.IndexOf(thisExeFileName, StringComparison.OrdinalIgnoreCase) >= 0;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
