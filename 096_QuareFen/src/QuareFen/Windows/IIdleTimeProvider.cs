/*
 * Returns how long the user has been idle, as a TimeSpan.
 */
namespace QuareFen.Windows;

public interface IIdleTimeProvider
{
    TimeSpan GetIdleTime();
}
