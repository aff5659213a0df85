/*
 * Contract for initializing the application and reporting whether startup created the temp
 * directory.
 */
namespace OfficeSuite.Organizer.Shell;

public interface IApplicationBootstrapper
{
    void Initialize();
    bool TempDirectoryWasCreatedOnStartup { get; }
}
