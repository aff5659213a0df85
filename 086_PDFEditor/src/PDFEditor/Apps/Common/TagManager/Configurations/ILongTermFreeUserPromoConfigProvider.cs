namespace PDFEditor.Apps.Common.TagManager.Configurations
{
    /// <summary>
    /// The remote configuration of the long-term free user promo.
    /// </summary>
    public interface ILongTermFreeUserPromoConfigProvider
    {
        LongTermFreeUserPromoConfiguration GetLongTermFreeUserPromoConfig();
    }
}
