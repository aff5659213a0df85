/*
 * Positional records describe an app installer: its location and version, the main package or
 * bundle, and its optional and dependency packages. Records compare by value.
 */
using System;
using System.Collections.Generic;

namespace QuareFen.Windows.Packages;

public record AppInstaller
(
    Uri Uri,
    Version Version,
    MainPackage MainPackage,
    MainBundle MainBundle,
    IEnumerable<OptionalPackage> OptionalPackages,
    IEnumerable<DependencyPackage> DependencyPackages
);

public record MainPackage
(
    string Name,
    string Publisher,
    Uri Uri,
    Version Version
);

public record MainBundle
(
    string Name,
    string Publisher,
    Uri Uri,
    Version Version
);

public record OptionalPackage
(
    string Name,
    string Publisher,
    Uri Uri,
    Version Version
);
