namespace QuareFen.Windows.Cloud;

/// <summary>
/// The sync root folder of one of the cloud service clients supported by
/// <see cref="CloudSyncFolders"/>.
/// </summary>
/// <remarks>
/// Equality, the built-in <c>ToString</c> and pattern-matching support are
/// value-based.
/// </remarks>
public sealed record CloudSyncFolder(CloudSyncService Service, string Path);
