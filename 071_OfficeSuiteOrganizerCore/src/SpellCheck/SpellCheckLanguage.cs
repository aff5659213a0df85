/*
 * Immutable pairing of a display name with a language code, where equality and hashing use only
 * Code.
 */
using System;

namespace OfficeSuite.Organizer.Core.SpellCheck
{
    public class SpellCheckLanguage : ISpellCheckLanguage, IEquatable<ISpellCheckLanguage>
    {
        public SpellCheckLanguage(string displayName, string code)
        {
            DisplayName = displayName;
            Code = code; // IETF language tag
        }

        public string DisplayName { get; }

        public string Code { get; }

        public override bool Equals(object other) => Equals(other as ISpellCheckLanguage);

        /// <summary>
        /// Compared ordinally and case-sensitively, so "en-US" and "en-us" differ, while two
        /// entries with the same code but different display names are equal.
        /// </summary>
        public bool Equals(ISpellCheckLanguage other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(Code, other.Code);
        }

        public override int GetHashCode()
        {
            return Code?.GetHashCode() ?? 0;
        }

        /// <summary>
        /// These call the static object.Equals, so two nulls are equal and a single null is unequal
        /// before the instance Equals runs.
        /// </summary>
        public static bool operator ==(SpellCheckLanguage left, SpellCheckLanguage right) => Equals(left, right);
        public static bool operator !=(SpellCheckLanguage left, SpellCheckLanguage right) => !Equals(left, right);
    }
}
