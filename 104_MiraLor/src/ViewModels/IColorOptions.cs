/*
 * Adds a color scheme description to IOptions, plus three ways to apply a color set: to all items,
 * to matching items or to selected items.
 */
namespace MiraLor.ViewModels;

public interface IColorOptions: IOptions
{
    IColorSchemeInfo ColorSchemeInfo { get; }

    void ApplyColorSchemeToAll(ColorSetBase colorSet);

    void ApplyColorSchemeToMatching(ColorSetBase colorSet);

    void ApplyColorSchemeToSelected(ColorSetBase colorSet);
}
