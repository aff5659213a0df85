namespace OfficeSuite.TagManager.GarnoVia.Containers;

/// <summary>
/// Unique container ids of the tag manager configurations.
/// </summary>
public class ContainerId
{
    /// <summary>
    /// Container id for the scripts used on WPF.
    /// </summary>
    public const string OSWindowsWpf = "OS-Windows-Wpf";

    /// <summary>
    /// Container id for the scripts used on WPF.
    /// </summary>
    public const string TelreZoWindowsWpf = "TelreZo-Windows-Wpf";

    /// <summary>
    /// Container id for the PDF Editor scripts used on WPF.
    /// </summary>
    public const string PdfEditorWindowsWpf = "PdfEditor-Windows-Wpf";

    /// <summary>
    /// Container id for the scripts used in the Microsoft Store (Office).
    /// </summary>
    public const string OfficeMicrosoftStore = "DraraTor-Windows-MicrosoftStore";

    /// <summary>
    /// Container id for the scripts used in the Microsoft Store (TelreZo).
    /// </summary>
    public const string TelreZoMicrosoftStore = "TelreZo-Windows-Uwp";

    /// <summary>
    /// Container id for the scripts used in the Microsoft Store (PDF).
    /// </summary>
    public const string PdfMicrosoftStore = "GalleTra-Windows-MicrosoftStore";

    /// <summary>
    /// Container id for the MSI/x64 install/upgrade via MSIX side loading.
    /// </summary>
    public const string OfficeSideloading = "DraraTor-Windows-Sideloading";

    /// <summary>
    /// Container id for the MSI/x64 install/upgrade via MSIX side loading.
    /// </summary>
    public const string PdfSideloading = "GalleTra-Windows-Sideloading";

    /// <summary>
    /// Container id for the MSI/x64 install/upgrade via MSIX side loading.
    /// </summary>
    public const string TelreZoSideLoading = "TelreZo-Windows-Sideloading";
}
