namespace PDFEditor.Apps.Common.Utils
{
    /// <summary>
    /// The long-term free user promo's stage: none, or the install's age past the old, older or oldest threshold.
    /// </summary>
    public enum LongTermFreeUserPromoState
    {
        noPromo,
        old,
        older,
        oldest
    }
}
