/*
 * Read-only flags for whether multiple themes and multiple document themes are enabled.
 */
namespace QuareFen.Wpf.Controls.Themes;

public interface IThemesSupport
{
    bool MultipleThemesSupportEnabled { get; }
    bool MultipleDocumentThemesSupportEnabled { get; }
}
