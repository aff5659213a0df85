using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System.Text.RegularExpressions;

namespace GalreRex.Organizer.Wpf.Services
{
    public class EmailParserService : IEmailParserService
    {
        public EmailParseResult ExtractEmailAndName(string text)
        {
            // By default we consider we have only an email
            var result = new EmailParseResult { Address = text };

            // Check if we have the following format: Name <address>
            var regex = new Regex("^([^<>]*)<([^<>]*)>$");
            var match = regex.Match(text);

            if (match.Success && match.Groups.Count == 3)
            {
                result.Name = match.Groups[1].Value.Trim();
                result.Address = match.Groups[2].Value.Trim();
            }

            return result;
        }
    }
}
