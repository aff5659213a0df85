namespace PDFEditorApp.TagManager.Configurations
{
    /// <summary>
    /// Whether the premium plan's page offers the two- and three-year plans beside the yearly one.
    /// </summary>
    public interface IMultiYearPlansConfigProvider
    {
        bool ShowPremiumMultiYearPlans();
    }
}
