/*
 * Immutable record pairing an update's staged date and time with its version.
 */
using System;

namespace QuareFen.Packages;

public record PackageUpdateInfo(DateTimeOffset StagedDateTime, Version Version);
