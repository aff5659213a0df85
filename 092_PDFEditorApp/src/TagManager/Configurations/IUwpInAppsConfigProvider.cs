namespace PDFEditorApp.TagManager.Configurations
{
    /// <summary>
    /// The store edition's product ids.
    /// </summary>
    public interface IUwpInAppsConfigProvider
    {
        UwpInAppsConfiguration GetUwpInAppsConfig();
    }
}
