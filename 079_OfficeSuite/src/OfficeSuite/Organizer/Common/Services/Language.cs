/*
 * Wraps a two-letter language code so that equality, hashing and ordering all follow that string,
 * letting instances work as dictionary keys and be sorted.
 */
using System;

namespace OfficeSuite.Organizer.Common.Services
{
    public class Language : IComparable<Language>, IComparable
    {
        public Language(string twoLetterISOLanguageName)
        {
            TwoLetterISOLanguageName = twoLetterISOLanguageName;
        }

        public string TwoLetterISOLanguageName { get; }

        public override bool Equals(object other)
        {
            // A non-Language argument becomes null through as, so it compares unequal.
            return Equals(other as Language);
        }

        public bool Equals(Language other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The static string.Equals compares ordinally and treats two null codes as equal.
            return string.Equals(TwoLetterISOLanguageName, other.TwoLetterISOLanguageName);
        }

        public override int GetHashCode()
        {
            // Null codes hash to 0, consistent with Equals matching them.
            if (TwoLetterISOLanguageName == null)
            {
                return 0;
            }

            return TwoLetterISOLanguageName.GetHashCode();
        }

        public static bool operator ==(Language left, Language right)
        {
            // object.Equals handles nulls itself, so this operator never calls itself.
            return object.Equals(left, right);
        }

        public static bool operator !=(Language left, Language right)
        {
            return !object.Equals(left, right);
        }

        public int CompareTo(Language other)
        {
            // Uses culture-sensitive string ordering, so "de" sorts before "en".
            return TwoLetterISOLanguageName.CompareTo(other.TwoLetterISOLanguageName);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((Language)obj);
        }
    }
}
