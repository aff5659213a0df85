/*
 * Declares a single parameterless Cleanup method with no result.
 */
namespace OfficeSuite.Organizer.Wpf.Interfaces;

public interface ICleanup
{
    void Cleanup();
}
