/*
 * Immutable holder for an online meeting's join and update URLs, conference link, HTML and
 * properties; each is a string set once by the constructor.
 */
namespace OfficeSuite.Organizer.Common;

public class OnlineMeetingMetadata
{
    public OnlineMeetingMetadata(string joinUrl, string updateUrl, string confLink, string html, string properties)
    {
        JoinUrl = joinUrl;
        UpdateUrl = updateUrl;
        ConfLink = confLink;
        Html = html;
        Properties = properties;
    }

    public string JoinUrl { get; }
    public string UpdateUrl { get; }
    public string ConfLink { get; }
    public string Html { get; }
    public string Properties { get; }
}
