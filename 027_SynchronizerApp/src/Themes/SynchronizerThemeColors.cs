/*
 * Supplies the light and dark theme color tables as arrays of name and 32-bit value pairs. Each
 * table is built once, on its first request. GetThemeColors is the single entry point and picks
 * the table from the requested theme.
 */
using QuareFen.Wpf.Themes;

namespace SynchronizerApp.Themes;

public static class SynchronizerThemeColors
{
    /// <summary>
    /// The factory runs on the first read of Value. The false argument makes this Lazy
    /// non-thread-safe, so that first read must not race across threads; once built, the same array
    /// is returned on every read.
    /// </summary>
    private static readonly Lazy<KeyValuePair<string, uint>[]> lightThemeColors = new(() =>
    {
        // No name repeats within the array. Many entries share a value: hover, checked and focus
        // entries use 0xFFDDF0F8, and pressed and selected entries use 0xFFBCE8F8, so changing one
        // of those shades means editing each entry that uses it.
        return new[]
        {
            #region Shared colors

            new KeyValuePair<string, uint>("MainApp", 0xFF017AE9),
            new KeyValuePair<string, uint>("MainDialogs", 0xFFA52E29),
            new KeyValuePair<string, uint>("FileMenuNavigationBackground", 0xFF017AE9),
            new KeyValuePair<string, uint>("MainWindowBackground", 0xFF017AE9),
            new KeyValuePair<string, uint>("MenuBarScrollViewerButton", 0xFFB14B3E),
            new KeyValuePair<string, uint>("MenuBarScrollViewerButtonHover", 0xFFD0958D),
            new KeyValuePair<string, uint>("SidebarLCCHover", 0xFF6B0C01),
            new KeyValuePair<string, uint>("RibbonTabDropDownPressed", 0xFF8A2622),
            new KeyValuePair<string, uint>("MainHover", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("MainPressed", 0xFFBCE8F8),
            new KeyValuePair<string, uint>("MainBorderHover", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("MainBorderPressed", 0xFFBCE8F8),
            new KeyValuePair<string, uint>("HoverBackground", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("HoverBorder", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("CheckedBackground", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("CheckedBorder", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("PressedBackground", 0xFFBCE8F8),
            new KeyValuePair<string, uint>("PressedBorder", 0xFFBCE8F8),
            new KeyValuePair<string, uint>("FocusBorder", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("FocusBackground", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("ButtonHoverBackground", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("ButtonHoverBorder", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("ButtonCheckedBackground", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("ButtonCheckedBorder", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("ButtonPressedBackground", 0xFFBCE8F8),
            new KeyValuePair<string, uint>("ButtonPressedBorder", 0xFFBCE8F8),
            new KeyValuePair<string, uint>("ButtonFocusBorder", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("ItemHoverBackground", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("ItemHoverBorder", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("ItemAltHoverBorder", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("ItemSelectedBackground", 0xFFBCE8F8),
            new KeyValuePair<string, uint>("ItemSelectedBorder", 0xFFBCE8F8),
            new KeyValuePair<string, uint>("GrayBorder", 0xFFBDBDBD),
            new KeyValuePair<string, uint>("AlmostFullForeground", 0xFFEDABA3),
            new KeyValuePair<string, uint>("AlmostFullBackground", 0xFFEC5747),
            new KeyValuePair<string, uint>("MainContainerBackground", 0xFFF8F8F8),
            new KeyValuePair<string, uint>("AccentMain", 0xFF3399FF),
            new KeyValuePair<string, uint>("InfoPopupBackground", 0xFF017AE9)
            #endregion
        };
    }, false);

    /// <summary>
    /// Lists the same names in the same order with the same values as the light table, so picking
    /// the dark theme currently yields identical colors. A change meant for both themes has to be
    /// repeated in both arrays.
    /// </summary>
    private static readonly Lazy<KeyValuePair<string, uint>[]> darkThemeColors = new(() =>
    {
        // The blank lines only group entries, and the trailing comma after the last pair is
        // allowed in a C# array initializer and changes nothing.
        return new[]
        {
            #region Shared colors

            new KeyValuePair<string, uint>("MainApp", 0xFF017AE9), // app background color
            new KeyValuePair<string, uint>("MainDialogs", 0xFFA52E29),
            new KeyValuePair<string, uint>("FileMenuNavigationBackground", 0xFF017AE9), // file menu background color

            new KeyValuePair<string, uint>("MainWindowBackground", 0xFF017AE9), // main window background color
            new KeyValuePair<string, uint>("MenuBarScrollViewerButton", 0xFFB14B3E),
            new KeyValuePair<string, uint>("MenuBarScrollViewerButtonHover", 0xFFD0958D),
            new KeyValuePair<string, uint>("SidebarLCCHover", 0xFF6B0C01),
            new KeyValuePair<string, uint>("RibbonTabDropDownPressed", 0xFF8A2622),

            new KeyValuePair<string, uint>("MainHover", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("MainPressed", 0xFFBCE8F8),
            new KeyValuePair<string, uint>("MainBorderHover", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("MainBorderPressed", 0xFFBCE8F8),
            new KeyValuePair<string, uint>("HoverBackground", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("HoverBorder", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("CheckedBackground", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("CheckedBorder", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("PressedBackground", 0xFFBCE8F8),
            new KeyValuePair<string, uint>("PressedBorder", 0xFFBCE8F8),
            new KeyValuePair<string, uint>("FocusBorder", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("FocusBackground", 0xFFDDF0F8),

            new KeyValuePair<string, uint>("ButtonHoverBackground", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("ButtonHoverBorder", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("ButtonCheckedBackground", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("ButtonCheckedBorder", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("ButtonPressedBackground", 0xFFBCE8F8),
            new KeyValuePair<string, uint>("ButtonPressedBorder", 0xFFBCE8F8),
            new KeyValuePair<string, uint>("ButtonFocusBorder", 0xFFDDF0F8),

            new KeyValuePair<string, uint>("ItemHoverBackground", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("ItemHoverBorder", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("ItemAltHoverBorder", 0xFFDDF0F8),
            new KeyValuePair<string, uint>("ItemSelectedBackground", 0xFFBCE8F8),
            new KeyValuePair<string, uint>("ItemSelectedBorder", 0xFFBCE8F8),

            new KeyValuePair<string, uint>("GrayBorder", 0xFFBDBDBD),

            new KeyValuePair<string, uint>("AlmostFullForeground", 0xFFEDABA3),
            new KeyValuePair<string, uint>("AlmostFullBackground", 0xFFEC5747),

            new KeyValuePair<string, uint>("MainContainerBackground", 0xFFF8F8F8),
            new KeyValuePair<string, uint>("AccentMain", 0xFF3399FF),
            new KeyValuePair<string, uint>("InfoPopupBackground", 0xFF017AE9),
            #endregion
        };
    }, false);
    
    /// <summary>
    /// Returns the light table for ApplicationTheme.Light and the dark table for every other theme
    /// value, so any further theme value also gets the dark colors.
    /// </summary>
    public static KeyValuePair<string, uint>[] GetThemeColors(ApplicationTheme theme)
    {
        // Value hands back the cached array itself, not a copy, so a caller that writes into the
        // returned array changes the colors every later caller sees.
        return theme == ApplicationTheme.Light ? lightThemeColors.Value : darkThemeColors.Value;
    }
}
