namespace PDFEditorApp.Dialogs.MultiplePlans.Plans
{
    /// <summary>
    /// The plans the editor offers. The member names are the plan ids as the plan pages and analytics name them.
    /// </summary>
    public enum PdfExtraPricingPlan
    {
        yearly,
        ultimatePersonal,
        one_off,
        premiumTwoYears,
        premiumThreeYears
    }
}
