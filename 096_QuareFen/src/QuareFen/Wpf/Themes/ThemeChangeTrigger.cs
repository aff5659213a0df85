namespace QuareFen.Wpf.Themes
{
    /// <summary>
    /// What made the application's theme change, as the analytics report it.
    /// </summary>
    public enum ThemeChangeTrigger
    {
        App_Start,
        OnAppStart,
        Startup,
        ApplicationSettings,
        SystemSettings,
        ThemeChange,
    }

    /// <summary>
    /// What made a document's theme change, as the analytics report it.
    /// </summary>
    public enum DocumentThemeChangeTrigger
    {
        App_Start,
        OnAppStart,
        OpenDocument,
        Application_Theme_Change,
        Document_Theme_Change,
        Settings,
    }
}
