namespace QuareFen.BrivoVia.Data
{
    /// <summary>
    /// The account service's verdict on a purchase.
    /// </summary>
    public enum PurchaseInfoStatus
    {
        Free,
        Ok,
        Expired,
        DeviceLimit,
    }
}
