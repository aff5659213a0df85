/*
 * Server provider choices with implicit values, so inserting a member renumbers every later one
 * wherever the numbers are stored.
 */
namespace OfficeSuite.Organizer.Common.Enums
{
    public enum ServerProviderType
    {
        None,
        Other,
        OnPremiseExchange,
        OutlookHotmail,
        Gmail,
        Yahoo,
        Icloud,
        Aol,
        QuareFen,
        Microsoft365Exchange,
        Microsoft365Graph,
        ExchangeOnline
    }
}
