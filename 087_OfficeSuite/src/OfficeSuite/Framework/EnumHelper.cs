using System;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// Turns enum members into the text of their [Description] (their name when they have none) and
    /// back, as the calendar stores them.
    /// </summary>
    public static class EnumHelper
    {
        public static string ToDescription<T>(T value) where T : Enum => value.GetDescription();

        /// <summary>
        /// The member whose description (or name) is the text; the default member for text that
        /// none has.
        /// </summary>
        public static T FromDescription<T>(string description) where T : struct, Enum
        {
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                if (string.Equals(value.GetDescription(), description, StringComparison.OrdinalIgnoreCase))
                {
                    return value;
                }
            }
            return Enum.TryParse(description, true, out T parsed) ? parsed : default;
        }
    }
}
