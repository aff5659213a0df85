namespace PDFEditorApp.TagManager.Configurations
{
    /// <summary>
    /// When the editor asks its users to rate it, as the remote configuration sets it.
    /// </summary>
    public interface IRateUsConfigProvider
    {
        RateUsConfiguration GetRateUsConfiguration();
    }
}
