/*
 * Holds fixed name strings and resolves four location names once, through a static constructor
 * that fills the settable properties before their first read.
 */
using QuareFen.Utils;
using QuareFen.Windows;
using QuareFen.Windows.FileSystemInteractions;

namespace MiraLor.Constants;

/// <summary>
/// Groups names per app in pairs, one for a desktop deployment and one for a package deployment, as
/// the Desktop and Package suffixes mark.
/// </summary>
public class FileAssociationAppNames
{
    public const string PdfExtraDesktop = "PDF Extra";
    public const string PdfExtraPackage = "OfficeSuitePdf";

    public const string PdfViewerDesktop = "OfficeSuite PDF";
    public const string PdfViewerPackage = "Pdf";

    public const string DocumentsDesktop = "OfficeSuite Documents";
    public const string DocumentsPackage = "OfficeSuiteDocuments";

    public const string SheetsDesktop = "OfficeSuite Sheets";
    public const string SheetsPackage = "OfficeSuiteSheets";

    public const string SlidesDesktop = "OfficeSuite Slides";
    public const string SlidesPackage = "OfficeSuiteSlides";
    public const string MailDesktop = "OfficeSuite Mail";
    public const string MailPackage = "OfficeSuiteMail";
}

public static class ProductsNames
{
    public const string OfficeSuiteHelpCenterName = "officesuite";
    public const string PdfExtrahelpCenterName = "pdf-extra";
    public const string TelreZoHelpCenterName = "telrezo";

    public const string MicrosoftStore = "Microsoft Store";

    /// <summary>
    /// Runs once, before the first static member access; reading one of the consts does not trigger
    /// it, since consts are compiled into the caller.
    /// </summary>
    static ProductsNames()
    {
        Initialize();
    }

    private static void Initialize()
    {
        // The registry root name is computed from the detected deployment type rather than fixed.
        QuarefenRegistryName = MsRegistryKeyNameProvider.GetQuareFenRootKeyName(DeploymentTypeDetector.DeploymentType);
        DraraTorAppDataDirectory = ProductDataLocation.ResolveProductFolderName("DraraTor", "OfficeSuite");
        GalleTraAppDataDirectory = ProductDataLocation.ResolveProductFolderName("GalleTra", "PDFExtra");
        // Unlike the other two folders, this one is a fixed value with no resolution step.
        TelreZoAppDataDirectory = "TelreZo";
    }

    public static string QuarefenRegistryName { get; private set; }
    public static string DraraTorAppDataDirectory { get; private set; }
    public static string GalleTraAppDataDirectory { get; private set; }
    public static string TelreZoAppDataDirectory { get; private set; }

    /// <summary>
    /// Used internally for unit tests.
    /// </summary>
    internal static void ResetForTests()
    {
        // Recomputes all four values, picking up any change in deployment type or folder
        // resolution since the static constructor ran.
        Initialize();
    }
}
