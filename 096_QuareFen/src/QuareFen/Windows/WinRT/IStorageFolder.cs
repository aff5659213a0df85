/*
 * Minimal folder abstraction that exposes only a path.
 */
namespace QuareFen.Windows.WinRT;

public interface IStorageFolder
{
    string Path { get; }
}
