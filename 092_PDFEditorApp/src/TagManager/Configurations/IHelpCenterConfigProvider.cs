namespace PDFEditorApp.TagManager.Configurations
{
    /// <summary>
    /// The help center's links for a language.
    /// </summary>
    public interface IHelpCenterConfigProvider
    {
        HelpCenterConfiguration GetHelpCenterConfig(string languageCode);
    }
}
