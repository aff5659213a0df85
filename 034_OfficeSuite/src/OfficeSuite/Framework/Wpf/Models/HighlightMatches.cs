/*
 * Pairs a highlighted string with a regular-expression MatchCollection as plain data.
 */
using System.Text.RegularExpressions;

namespace OfficeSuite.Framework.Wpf.Models;

public class HighlightMatches
{
    public string HighlightedText { get; set; }
        
    public MatchCollection Collection { get; set; }
}
