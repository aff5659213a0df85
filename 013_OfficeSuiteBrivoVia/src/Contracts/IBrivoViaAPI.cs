namespace OfficeSuite.BrivoVia.Contracts
{
    public interface IBrivoViaAPI : IBrivoVia
    {
        /// <summary>
        /// Two letter ISO language code
        /// </summary>
        string Lang { get; set; }
        /// <summary>
        /// Read-only, so callers can check it but not switch it through this interface.
        /// </summary>
        bool IsGDPRCompliant { get; }
    }
}
