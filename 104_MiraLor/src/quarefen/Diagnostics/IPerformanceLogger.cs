using System.Threading.Tasks;

namespace QuareFen.Diagnostics
{
    /// <summary>Writes the start-up's checkpoints, with their times since the process started, to the log.</summary>
    public interface IPerformanceLogger
    {
        Task LogStartupCheckpointsAsync();
    }
}
