/*
 * Enumerates root update states None, Add, Remove, Update and Keep, numbered 0 to 4.
 */
namespace OfficeSuite.Calendar.Core.Sync.Data
{
    public enum DatasetRootUpdateState
    {
        None = 0,

        Add = 1,

        Remove = 2,

        Update = 3,

        Keep = 4
    }
}
