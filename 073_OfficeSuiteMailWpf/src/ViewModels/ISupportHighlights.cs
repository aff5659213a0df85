/*
 * Returns the strings to highlight within the named field.
 */
using System.Collections.Generic;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public interface ISupportHighlights
    {
        IEnumerable<string> GetHighlights(string field);
    }
}
