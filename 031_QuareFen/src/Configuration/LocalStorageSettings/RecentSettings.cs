/*
 * Mutable holder of one JSON string, edited by save callbacks.
 */
namespace QuareFen.Configuration.LocalStorageSettings
{
    public class RecentSettings
    {
        public string JsonData { get; set; }

        
    }
}
