namespace OfficeSuite.Mail.AutoConfiguration.ConnectionTesting.Clients;

/// <summary>
/// The POP3 test client's own service type, resolved by the per-host factory.
/// </summary>
public interface IPop3ConnectionTestClient : IConnectionTestClient
{
}
