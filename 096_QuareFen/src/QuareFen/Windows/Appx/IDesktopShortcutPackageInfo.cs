/*
 * Describes a package by its installed location and the family names of its optional packages,
 * kept as a set so each name appears once.
 */
using System.Collections.Generic;

namespace QuareFen.Windows.Appx;

public interface IDesktopShortcutPackageInfo
{
    string InstalledLocation { get; }
    
    HashSet<string> OptionalPackagesFamilyNames { get; }
}
