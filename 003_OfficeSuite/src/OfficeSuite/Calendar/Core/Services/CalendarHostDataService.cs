/*
 * Reads the XML text stored under the resource name "MailHostsData" and walks it with a
 * forward-only reader. It picks out each AutoSetupAccount element whose autoSetupDomainPattern
 * regular expression matches the given host and that has a caldav child. GetHostDataMatches turns
 * each match into CalDav host data. ToArray enumerates everything at once, so the whole resource
 * is parsed on every call and the reader is disposed before the result is returned.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Calendar.Core.Services;

public class CalendarHostDataService : ICalendarHostDataService
{
	private readonly IResourceProvider resourceProvider;

	public CalendarHostDataService(IResourceProvider resourceProvider)
	{
		QuareFen.Guard.ArgumentIsNotNull(resourceProvider);
		this.resourceProvider = resourceProvider;
	}

	private IEnumerable<CalendarHostDataXml> ExtractHostDataMatches(string host)
	{
		using (XmlReader reader = XmlReader.Create(new StringReader(resourceProvider.GetString("MailHostsData"))))
		{
			// MoveToContent lands on the root element, and Read steps to its first child, so the
			// loop scans the root's content rather than the root itself.
			reader.MoveToContent();
			reader.Read();
			while (!reader.EOF)
			{
				// XNode.ReadFrom advances the reader past the element onto the next sibling, so
				// only other nodes need a Read to move on.
				if (reader.NodeType == XmlNodeType.Element && reader.Name == "AutoSetupAccount" && XNode.ReadFrom(reader) is XElement accountElement)
				{
					XAttribute domainPatternAttribute = accountElement.Attribute("autoSetupDomainPattern");
					// An account with a missing or empty pattern is skipped and never matched.
					if (!string.IsNullOrEmpty(domainPatternAttribute?.Value))
					{
						// IsMatch is unanchored, so a pattern without ^ or $ matches any host that
						// merely contains it.
						if (new Regex(domainPatternAttribute.Value).IsMatch(host) && accountElement.Element("caldav") != null)
						{
							yield return new CalendarHostDataXml(accountElement);
						}
					}
				}
				else
				{
					reader.Read();
				}
			}
		}
	}

	public IEnumerable<CalendarHostData> GetHostDataMatches(string calendarHost)
	{
		return ExtractHostDataMatches(calendarHost).Select(delegate(CalendarHostDataXml data)
		{
			return new CalendarHostData
			{
				CalendarHost = data.HostName,
				RequiresDomain = data.RequiresDomain,
				SupportsOAuth = data.SupportsOAuth,
				RequiresCredentials = data.RequiresCredentials,
				SupportsFolderManipulation = data.SupportsFolderManipulation,
				ServerType = CalendarAccountType.CalDav
			};
		}).ToArray<CalendarHostData>();
	}
}
