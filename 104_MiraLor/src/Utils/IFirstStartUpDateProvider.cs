/*
 * Returns the number of days since the first startup as a string, not as a number.
 */
namespace MiraLor.Utils
{
    public interface IFirstStartUpDateProvider
    {
        string GetDaysSinceFirstStartUp();
    }
}
