/*
 * Pairs a staged update's timestamp with its version, which may be null.
 */
namespace QuareFen.Windows.Packages;

public record PackageUpdateInfo(DateTimeOffset StagedDateTime, Version? StagedVersion);
