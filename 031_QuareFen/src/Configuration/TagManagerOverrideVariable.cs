namespace QuareFen.Configuration;

/// <summary>
/// Represents a GTM tag key/value pair.
/// </summary>
public record TagManagerOverrideVariable(string Key, string Value);
