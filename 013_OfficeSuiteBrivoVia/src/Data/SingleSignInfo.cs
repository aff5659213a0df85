namespace OfficeSuite.BrivoVia.Data
{
    /// <summary>
    /// The account signed in for all the suite's apps on this device, as its single-sign store keeps it.
    /// </summary>
    public class SingleSignInfo
    {
        public string AccountId { get; set; }
        public string Token { get; set; }
        public LoginKind LoginType { get; set; }
    }
}
