using System.Collections.Generic;

namespace OfficeSuite.Storage.SqlQuery
{
    /// <summary>
    /// The characters that LIKE reads as wildcards, with their escaped form for a LIKE clause
    /// that ends in ESCAPE '\'. The escape character itself comes first, so it is not escaped twice.
    /// </summary>
    public static class LikeClauseSpecialCharacters
    {
        public static IReadOnlyList<SpecialCharacter> Characters { get; } = new[]
        {
            new SpecialCharacter("\\", "\\\\"),
            new SpecialCharacter("%", "\\%"),
            new SpecialCharacter("_", "\\_"),
        };

        public class SpecialCharacter
        {
            public SpecialCharacter(string value, string escapedValue)
            {
                Value = value;
                EscapedValue = escapedValue;
            }

            public string Value { get; }

            public string EscapedValue { get; }
        }
    }
}
