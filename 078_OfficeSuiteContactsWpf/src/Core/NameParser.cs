namespace OfficeSuite.Contacts.Wpf.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The parts of a person's name as typed on one line.
    /// </summary>
    public class Name
    {
        public string Salutation { get; set; }

        public string FirstName { get; set; }

        public string MiddleInitials { get; set; }

        public string LastName { get; set; }

        public string Suffix { get; set; }
    }

    /// <summary>
    /// Splits a typed name into its parts: "Dr. Anna Maria Berg Jr." gives salutation, first name, middle names, last
    /// name and suffix; "Berg, Anna Maria" gives the last name before the comma. A part that the text lacks stays null.
    /// </summary>
    public class NameParser
    {
        private static readonly HashSet<string> Salutations = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Mr", "Mrs", "Ms", "Miss", "Mx", "Dr", "Prof", "Sir", "Madam", "Rev", "Fr", "Hon",
        };

        private static readonly HashSet<string> Suffixes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Jr", "Sr", "II", "III", "IV", "V", "PhD", "MD", "Esq", "MBA",
        };

        public Name Parse(string fullName)
        {
            var name = new Name();
            var lastNameFirst = (fullName ?? string.Empty).Split(new[] { ',' }, 2);
            var words = Words(lastNameFirst.Length == 2 ? lastNameFirst[1] : lastNameFirst[0]);

            if (words.Count > 0 && Salutations.Contains(words[0].TrimEnd('.')))
            {
                name.Salutation = words[0];
                words.RemoveAt(0);
            }

            if (lastNameFirst.Length == 2)
            {
                // "Berg, Anna Maria": the words after the comma are the given names.
                var lastNames = Words(lastNameFirst[0]);
                if (lastNames.Count > 0)
                {
                    name.LastName = string.Join(" ", lastNames);
                }
            }
            else if (words.Count > 1)
            {
                if (Suffixes.Contains(words[words.Count - 1].TrimEnd('.')))
                {
                    name.Suffix = words[words.Count - 1];
                    words.RemoveAt(words.Count - 1);
                }

                if (words.Count > 1)
                {
                    name.LastName = words[words.Count - 1];
                    words.RemoveAt(words.Count - 1);
                }
            }

            if (words.Count > 0)
            {
                name.FirstName = words[0];
            }

            if (words.Count > 1)
            {
                name.MiddleInitials = string.Join(" ", words.Skip(1));
            }

            return name;
        }

        private static List<string> Words(string text)
        {
            return text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}
