/*
 * Builds a host entry from an XML element while it is being constructed. The host name and most
 * flags come from a child caldav element, but supportsOAuth is read directly under the given
 * element.
 */
using System.Xml.Linq;

namespace OfficeSuite.Calendar.Common.DataTransfer;

public class CalendarHostDataXml
{
    public CalendarHostDataXml(XElement element)
    {
        MapFromXml(element);
    }

    public string HostName { get; set; }
    public bool SupportsOAuth { get; set; }
    public bool RequiresDomain { get; set; }
    public bool RequiresCredentials { get; set; }
    public bool SupportsFolderManipulation { get; set; }

    private void MapFromXml(XElement element)
    {
        // The string cast of a missing element yields null, so HostName is null without
        // caldav/server.
        HostName = (string)element
            .Element("caldav")?
            .Element("server");

        var supportsOAuth = element
            .Element("supportsOAuth");
        // A missing element means false; an element with non-boolean text makes the bool cast
        // throw a FormatException.
        SupportsOAuth = supportsOAuth is not null && (bool)supportsOAuth;

        var requiresDomain = element
            .Element("caldav")?
            .Element("requiresDomain");
        // This flag and supportsFolderManipulation default to true when the element or the whole
        // caldav block is absent.
        RequiresDomain = requiresDomain is null || (bool)requiresDomain;

        var requiresCredentials = element
            .Element("caldav")?
            .Element("requiresCredentials");
        RequiresCredentials = requiresCredentials is not null && (bool)requiresCredentials;
        
        var supportsFolderManipulation = element
            .Element("caldav")?
            .Element("supportsFolderManipulation");
        SupportsFolderManipulation = supportsFolderManipulation is null || (bool)supportsFolderManipulation;
    }
}
