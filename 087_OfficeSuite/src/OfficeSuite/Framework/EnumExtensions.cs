using System;
using System.ComponentModel;
using System.Reflection;

namespace OfficeSuite.Framework
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the member's [Description], or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name);
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
        }
    }
}
