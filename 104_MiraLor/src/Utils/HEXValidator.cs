using System.Text.RegularExpressions;

namespace MiraLor.Utils
{
    /// <summary>Checks a colour typed as a hex code: six hex digits, with or without a leading '#'.</summary>
    public static class HEXValidator
    {
        private static readonly Regex HexColor = new Regex("^#?[0-9a-fA-F]{6}$");

        public static bool IsValidHex(string text) => text != null && HexColor.IsMatch(text.Trim());
    }
}
