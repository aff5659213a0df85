namespace QuareFen.Wpf.Themes
{
    /// <summary>
    /// The colour theme of the application or of a document. Current and Default are the older names of
    /// Light, Black the older name of Dark.
    /// </summary>
    public enum ApplicationTheme
    {
        Unspecified = -1,
        Light = 0,
        Dark = 1,
        WacWhite = 2,
        Current = Light,
        Default = Light,
        Black = Dark
    }

    /// <summary>
    /// The theme the user chose; System follows the Windows app mode, Default is the choice not yet made.
    /// </summary>
    public enum UserPreferenceThemeMode
    {
        Default,
        Light,
        Dark,
        System
    }
}
