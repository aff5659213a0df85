/*
 * Defines a callback type that receives one log message string.
 */
namespace QuareFen.Logging
{
    public delegate void Logger(string message);
}
