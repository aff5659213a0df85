namespace OfficeSuite.Organizer.Core.Threading
{
    /// <summary>
    /// The application-wide sequential dispatcher that the shell registers.
    /// </summary>
    public interface IApplicationThreadPoolDispatcher : IThreadPoolDispatcher
    {
    }
}
