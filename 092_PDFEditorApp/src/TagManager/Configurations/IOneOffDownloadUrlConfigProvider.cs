namespace PDFEditorApp.TagManager.Configurations
{
    /// <summary>
    /// Where the installer of a one-off edition is downloaded from.
    /// </summary>
    public interface IOneOffDownloadUrlConfigProvider
    {
        string GetOneOffDownloadUrl(string oneOffEdition);
    }
}
