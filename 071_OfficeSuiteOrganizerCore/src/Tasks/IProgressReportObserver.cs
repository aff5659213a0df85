/*
 * Receives increments to a running total and to completed progress.
 */
namespace OfficeSuite.Organizer.Core.Tasks
{
    public interface IProgressReportObserver
    {
        void IncreaseTotal(int addTotal);
        void IncreaseProgress(int addValue);
    }
}
