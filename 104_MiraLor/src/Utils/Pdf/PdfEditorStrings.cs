/*
 * Holds the PDF editor's display name, starting from the localized default. UpdateApplicationName
 * raises ApplicationNameChanged only when it sets a different value.
 */
using System;
using QuareFen.Localization.Resources;

namespace MiraLor.Utils.Pdf;

public static class PdfEditorStrings
{
    public static string ApplicationName { get; private set; } = InternationalStrings.PdfApplicationName;

    public static event EventHandler ApplicationNameChanged;

    /// <summary>
    /// An equal name raises nothing. The sender is null because the class is static, so handlers
    /// must read ApplicationName again.
    /// </summary>
    public static void UpdateApplicationName(string applicationName)
    {
        if (applicationName != ApplicationName)
        {
            ApplicationName = applicationName;
            ApplicationNameChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
