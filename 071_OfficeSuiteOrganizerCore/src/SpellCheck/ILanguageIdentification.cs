/*
 * Declares asynchronous detection of the languages in a text, returned as strings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.SpellCheck
{
    public interface ILanguageIdentification
    {
        Task<List<string>> DetectLanguageAsync(string text);
    }
}
