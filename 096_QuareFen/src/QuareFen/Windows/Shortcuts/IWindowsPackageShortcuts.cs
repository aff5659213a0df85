/*
 * Makes sure the package's shortcuts exist, synchronously.
 */
namespace QuareFen.Windows.Shortcuts;

public interface IWindowsPackageShortcuts
{
    void EnsureShortcuts();
}
