/*
 * Records whether the temp directory was created at startup.
 */
namespace OfficeSuite.Organizer.Core
{
    public class EnvironmentInfo
    {
        public bool TempDirectoryWasCreatedOnStartup { get; set; }
    }
}
