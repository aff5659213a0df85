/*
 * Reports that neither multiple application themes nor multiple document themes are supported.
 */
using QuareFen.Wpf.Controls.Themes;

namespace SynchronizerApp;

public class SingleThemeSupport : IThemesSupport {
    public bool MultipleThemesSupportEnabled => false;
    public bool MultipleDocumentThemesSupportEnabled => false;
}
