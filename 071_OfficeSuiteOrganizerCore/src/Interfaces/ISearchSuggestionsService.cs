/*
 * Returns search suggestions for typed input and records new suggestions for later.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    public interface ISearchSuggestionsService
    {
        IEnumerable<string> GetSuggestions(string input);

        void AddSuggestion(string suggestion);
    }
}
