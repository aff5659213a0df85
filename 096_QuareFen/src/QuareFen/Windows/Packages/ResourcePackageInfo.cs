namespace QuareFen.Windows.Packages;

/// <summary>
/// Represents a returned information of a resource package.
/// </summary>
/// <param name="FileName">Gets the file name of the resource package.</param>
/// <param name="ResourceId">Gets the Resource Package's identifier. It is used on the Microsoft Store.</param>
public record ResourcePackageInfo(string FileName, string ResourceId);
