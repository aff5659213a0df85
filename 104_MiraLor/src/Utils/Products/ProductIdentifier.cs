/*
 * Decides which product this process belongs to from the entry assembly name. The static
 * constructor checks that name once against the PDF editor set and the TelreZo set, and Identify
 * turns the two flags into a Product with its registry, app data, help center and display names.
 * Detect lets callers test any assembly name against all five known names.
 */
using System.Collections.Generic;
using System.Reflection;
using MiraLor.Constants;

namespace MiraLor.Utils.Products;

public class ProductIdentifier
{
    private const string PdfEditorAppAssemblyName = "GalleTraDocument";
    private const string PdfEditorUpdatesAppAssemblyName = "PdfEditorUpdate";
    private const string PdfEditorNotifierAssemblyName = "GalleTra.Notifier";

    private const string TelreZoAppAssemblyName = "TelreZo";
    private const string TelreZoUpdatesAppAssemblyName = "TelreZoUpdate";

    /// <summary>
    /// Runs once per process. A null entry assembly name matches no set, so both flags are false
    /// and Identify falls back to DraraTor.
    /// </summary>
    static ProductIdentifier()
    {
        var entryAssemblyName = Assembly.GetEntryAssembly()?.GetName().Name;
        IsPdfEditor = DetectPdfExtra(entryAssemblyName);
        IsTelreZo = DetectTelreZo(entryAssemblyName);
    }

    public static bool IsTelreZo { get; }
    public static bool IsPdfEditor { get; }

    /// <summary>
    /// Matching is exact and case-sensitive: "TelreZo" matches, but "telrezo" does not.
    /// </summary>
    public static bool Detect(string entryAssemblyName)
    {
        return Detect(entryAssemblyName,
        [
            TelreZoAppAssemblyName,
            TelreZoUpdatesAppAssemblyName,
            PdfEditorAppAssemblyName,
            PdfEditorUpdatesAppAssemblyName,
            PdfEditorNotifierAssemblyName
        ]);
    }

    /// <summary>
    /// The PDF editor check comes before TelreZo. The flags are static, so every instance returns
    /// the same names, although each call builds a new Product.
    /// </summary>
    public Product Identify()
    {
        if (IsPdfEditor)
        {
            return new Product("GalleTra", ProductsNames.GalleTraAppDataDirectory, "pdf-extra", "GalleTra");
        }

        if (IsTelreZo)
        {
            // For TelreZo, the assembly name is used as both the registry name and the display
            // name.
            return new Product(TelreZoAppAssemblyName, ProductsNames.TelreZoAppDataDirectory, "telrezo",
                TelreZoAppAssemblyName);
        }

        return new Product("DraraTor", ProductsNames.DraraTorAppDataDirectory, "officesuite", "DraraTor");
    }

    private static bool DetectTelreZo(string entryAssemblyName)
    {
        return Detect(entryAssemblyName, [TelreZoAppAssemblyName, TelreZoUpdatesAppAssemblyName]);
    }

    private static bool DetectPdfExtra(string entryAssemblyName)
    {
        return Detect(entryAssemblyName,
            [PdfEditorAppAssemblyName, PdfEditorUpdatesAppAssemblyName, PdfEditorNotifierAssemblyName]);
    }

    /// <summary>
    /// The collection expressions at the call sites build a new set on each call.
    /// </summary>
    private static bool Detect(string entryAssemblyName, HashSet<string> expectedAssemblies)
    {
        return expectedAssemblies.Contains(entryAssemblyName);
    }
}
