namespace QuareFen.Core.Contracts.Interfaces
{
    /// <summary>
    /// The address that brings the user back to this app from a flow in the browser.
    /// </summary>
    public interface IReturnToApp
    {
        string GetProtocolUri();
    }
}
