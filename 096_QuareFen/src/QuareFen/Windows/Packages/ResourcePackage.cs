using Windows.Storage;

namespace QuareFen.Windows.Packages;

/// <summary>
/// Represents a resource package with its identifier and path.
/// </summary>
/// <param name="Id">Gets the Resource Package identifier. It is used on the Microsoft Store.</param>
/// <param name="Path">Gets the path to the resource package in the storage system.</param>
public record ResourcePackage(string Id, string Path);
