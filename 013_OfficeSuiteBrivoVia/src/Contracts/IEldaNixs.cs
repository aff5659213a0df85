namespace OfficeSuite.BrivoVia.Contracts
{
    /// <summary>
    /// The applications service's client, which the account service hands out beside its own API.
    /// </summary>
    public interface IEldaNixs
    {
    }
}
