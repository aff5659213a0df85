/*
 * Splits free text into an e-mail address and a display name.
 */
using OfficeSuite.Organizer.Wpf.Models;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface IEmailParserService
    {
        EmailParseResult ExtractEmailAndName(string text);
    }
}
