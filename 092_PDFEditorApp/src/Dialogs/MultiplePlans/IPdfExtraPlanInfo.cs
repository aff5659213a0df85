namespace PDFEditorApp.Dialogs.MultiplePlans
{
    /// <summary>
    /// One plan as the plan pages show it: which plan, its in-app product, its price and its trial.
    /// </summary>
    public interface IPdfExtraPlanInfo
    {
        Plans.PdfExtraPricingPlan Id { get; }
        string InApp { get; }
        PdfExtraPlanPrice Price { get; }
        bool IsTrialAvailable { get; }
        int TrialPeriod { get; }
    }
}
