/*
 * Builds a mail host description from an XML element. The constructor maps child elements into
 * properties, then stores the host name passed in. Incoming and Outgoing are always created, and
 * an absent child element gives a null string, because casting a null XElement to string yields
 * null. Missing optional elements fall back to fixed defaults.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Mail.Common.DataTransfer;

public class EmailHostDataXml
{
	public EmailHostDataXml(XElement element, string hostName)
	{
		MapFromXml(element);
		HostName = hostName;
	}

	public string HostName { get; set; }
	public string Type { get; set; }
	public bool SupportsOAuth { get; set; }
	public bool SaveSent { get; set; }
	public EmailConnectionData Incoming { get; set; }
	public EmailConnectionData Outgoing { get; set; }
	public IEnumerable<string> ExcludeFolders { get; set; }
	public MailHostsDataPriority Priority { get; set; }

	private void MapFromXml(XElement element)
	{
		Type = (string) element.Element("type");

		// A missing requiresDomain, or a missing incoming element, counts as true; only an
		// explicit false turns it off. A value that isn't valid boolean text makes the bool cast
		// throw.
		var requiresDomainIncoming = element.Element("incoming")?.Element("requiresDomain");
		Incoming = new EmailConnectionData
		{
			Server = (string) element.Element("incoming")?.Element("server"),
			Port = (string) element.Element("incoming")?.Element("port"),
			Security = (string) element.Element("incoming")?.Element("security"),
			RequiresDomain = requiresDomainIncoming == null || (bool) requiresDomainIncoming == true
		};
		var requiresDomainOutgoing = element.Element("outgoing")?.Element("requiresDomain");
		Outgoing = new EmailConnectionData
		{
			Server = (string) element.Element("outgoing")?.Element("server"),
			Port = (string) element.Element("outgoing")?.Element("port"),
			Security = (string) element.Element("outgoing")?.Element("security"),
			RequiresDomain = requiresDomainOutgoing == null || (bool) requiresDomainOutgoing == true
		};

		var supportsOAuthElement = element.Element("supportsOAuth");
		// Defaults to false when absent, while saveSent below defaults to true.
		SupportsOAuth = supportsOAuthElement != null && (bool) supportsOAuthElement;

		var saveSentElement = element.Element("saveSent");
		SaveSent = saveSentElement == null || (bool) saveSentElement;

		var excludeFolders = element.Element("excludeFolders");
		// Produces an empty list when excludeFolders is absent, so ExcludeFolders is never null
		// after mapping.
		ExcludeFolders = excludeFolders?.Elements("folder")?.Select(x => x.Value)?.ToList() ?? new List<string>();

		// An absent priority gives Default. A present one must be a member name in exact case or a
		// numeric value, otherwise Enum.Parse throws.
		var priorityElement = element.Element("priority");
		Priority = priorityElement == null
			? MailHostsDataPriority.Default
			: (MailHostsDataPriority) System.Enum.Parse(typeof(MailHostsDataPriority), priorityElement.Value);
	}
}
