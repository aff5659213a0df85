/*
 * Reads the print mode from an integer value under the current user's registry key, and falls back
 * to Microsoft when the value is missing or undefined.
 */
using System;
using Microsoft.Win32;
using QuareFen.Core;
using MiraLor.TagManager.Providers.Printing;

namespace MiraLor.Printing;

public class PrintingRegistryProvider : IPrintingRegistryProvider
{
    private const string QuareFenRegistryPath = "Software\\QuareFen";
    private const string PrintModeKeyName = "PrintMode";

    public bool TryReadPrintMode(out PrintMode printMode)
    {
        // Enum.IsDefined rejects integers that match no PrintMode member, so the method returns
        // false for them.
        if (RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, QuareFenRegistryPath, PrintModeKeyName, out int result) &&
            Enum.IsDefined(typeof(PrintMode), result))
        {
            printMode = (PrintMode)result;
            return true;
        }

        printMode = PrintMode.Microsoft;
        return false;
    }
}
