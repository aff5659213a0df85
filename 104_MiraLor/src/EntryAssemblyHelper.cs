/*
 * Holds the entry assembly's location as a settable static string, shared process-wide.
 */
namespace MiraLor
{
    public static class EntryAssemblyHelper
    {
        public static string EntryAssemblyLocation { get; set; }
    }
}
