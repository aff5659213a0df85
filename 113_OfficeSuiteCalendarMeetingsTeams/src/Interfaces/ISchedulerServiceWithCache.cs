namespace OfficeSuite.Calendar.Meetings.Teams.Interfaces
{
    using System.Threading.Tasks;

    /// <summary>
    /// Defines the model for given scheduler service with caching layer.
    /// </summary>
    public interface ISchedulerServiceWithCache : ISchedulerService
    {
        /// <summary>
        /// Initializes teams meeting 'content.dat' file.
        /// Create if it does't exist
        /// Perform cleanup it does exist
        /// </summary>
        Task InitializeCache();
    }
}
