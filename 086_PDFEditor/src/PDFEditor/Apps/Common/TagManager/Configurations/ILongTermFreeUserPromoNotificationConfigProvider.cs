namespace PDFEditor.Apps.Common.TagManager.Configurations
{
    /// <summary>
    /// The remote configuration of the long-term free user promo notification.
    /// </summary>
    public interface ILongTermFreeUserPromoNotificationConfigProvider
    {
        LongTermFreeUserPromoNotificationConfiguration GetLongTermFreeUserPromoNotificationConfig();
    }
}
