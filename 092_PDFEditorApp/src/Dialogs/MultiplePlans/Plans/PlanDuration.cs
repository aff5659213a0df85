namespace PDFEditorApp.Dialogs.MultiplePlans.Plans
{
    /// <summary>
    /// The billing periods the yearly-and-monthly plans page switches between; its selector sets them as numbers.
    /// </summary>
    public enum PlanDuration
    {
        Monthly,
        Yearly,
        Lifetime
    }
}
