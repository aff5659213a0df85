namespace OfficeSuite.Mail.AutoConfiguration.ConnectionTesting.Clients;

/// <summary>
/// The IMAP test client's own service type, resolved by the per-host factory.
/// </summary>
public interface IImapConnectionTestClient : IConnectionTestClient
{
}
