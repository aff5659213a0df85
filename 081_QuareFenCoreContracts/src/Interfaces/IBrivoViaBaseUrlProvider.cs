namespace QuareFen.Core.Contracts.Interfaces
{
    /// <summary>
    /// The base address of the account service's API. Registered by every program; nothing in the
    /// build reads it yet, so it holds no member.
    /// </summary>
    public interface IBrivoViaBaseUrlProvider
    {
    }
}
