using QuareFen.Wpf.Controls.Themes;

namespace OfficeSuite.Organizer.App;

/// <summary>
/// Turns off both application and document theme switching.
/// </summary>
public class SingleThemeSupport : IThemesSupport
{
    /// <summary>
    /// Flag indicating if multiple themes support should be enabled
    /// </summary>
    public bool MultipleThemesSupportEnabled => false;

    /// <summary>
    /// Flag indicating if multiple document themes support should be enabled
    /// </summary>
    public bool MultipleDocumentThemesSupportEnabled => false;
}
