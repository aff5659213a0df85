/*
 * Holds one server's address, port and security setting as text, plus a domain flag.
 */
namespace OfficeSuite.Mail.Common.DataTransfer;

public class EmailConnectionData
{
	public string Server { get; set; }
	public string Port { get; set; }
	public string Security { get; set; }
	public bool RequiresDomain { get; set; }
}
