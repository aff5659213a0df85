/*
 * Stores whatever location a caller assigns, and stays null until one is set.
 */
namespace QuareFen.Windows
{
    public static class EntryAssemblyHelper
    {
        public static string EntryAssemblyLocation { get; set; }
    }
}
