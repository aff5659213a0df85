using System.Globalization;

namespace QuareFen.Core
{
    /// <summary>
    /// One string table of the program, read in the culture that is set on it.
    /// </summary>
    public interface IResourceManager
    {
        CultureInfo CultureInfo { get; set; }

        /// <summary>
        /// Null for a key that the table does not hold.
        /// </summary>
        string GetString(string key);
    }
}
