/*
 * Reports error, warning and information messages to an event log.
 */
namespace QuareFen.Windows;

public interface IEventLogReporter
{
    void ReportError(string message);
    void ReportWarning(string message);
    void ReportInformation(string message);
}
