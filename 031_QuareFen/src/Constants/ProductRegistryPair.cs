using System.Collections.Generic;

namespace QuareFen.Constants;

/// <summary>
/// A product and the registry key under HKEY_CURRENT_USER that holds its data.
/// </summary>
public record ProductRegistryPair(string ProductName, string RegistryPath);

/// <summary>
/// The products and optional modules that freshly generated install data lists.
/// </summary>
public record DefaultProductModulesPair(IReadOnlyCollection<string> Products, IReadOnlyCollection<string> OptionalModules);
