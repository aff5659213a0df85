namespace OfficeSuite.Framework;

public static class StableHashExtensions
{
    /// <summary>
    /// A hash of the text that stays the same between runs and processes (string.GetHashCode
    /// does not promise that): 32-bit FNV-1a over its UTF-16 code units.
    /// </summary>
    public static int GetStableHashCode(this string text)
    {
        unchecked
        {
            var hash = 2166136261;
            foreach (var c in text)
            {
                hash = (hash ^ c) * 16777619;
            }

            return (int)hash;
        }
    }
}
