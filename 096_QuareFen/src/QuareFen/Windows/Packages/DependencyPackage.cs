/*
 * A dependency package entry, which carries a processor architecture besides its name, publisher,
 * location and version.
 */
using System;

namespace QuareFen.Windows.Packages;

public record DependencyPackage
(
    string Name,
    string Publisher,
    string ProcessorArchitecture,
    Uri Uri,
    Version Version
);
