/*
 * Adds two ways to apply a font set: to every item or only to matching ones.
 */
using MiraLor.Controls.SideBars.ThemesSideBar;

namespace MiraLor.ViewModels;

public interface IFontOptions: IOptions
{
    void ApplyFontSchemeToAll(FontSet fontSet);

    void ApplyFontSchemeToMatching(FontSet fontSet);
}
