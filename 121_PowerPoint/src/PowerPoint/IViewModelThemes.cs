/*
 * Declares one operation that applies a theme chosen by ThemeID.
 */
using DocumentLibrary;

namespace PowerPoint
{
    public interface IViewModelThemes
    {
        void SetTheme(ThemeID themeId);
    }
}
