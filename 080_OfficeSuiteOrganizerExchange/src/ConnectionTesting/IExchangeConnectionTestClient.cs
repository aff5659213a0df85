using OfficeSuite.Mail.AutoConfiguration.ConnectionTesting.Clients;

namespace OfficeSuite.Organizer.Exchange.ConnectionTesting;

/// <summary>
/// The test client of an Exchange server: connect and sign in are requests to its web services address.
/// </summary>
internal interface IExchangeConnectionTestClient : IConnectionTestClient
{
}
