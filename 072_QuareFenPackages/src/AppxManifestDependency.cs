/*
 * Immutable dependency record; IsWebView2 checks for an exact, case-sensitive name match.
 */
using System;

namespace QuareFen.Windows.Packages
{
    public record AppxManifestDependency(DependencyType Type, string Name, string Publisher, bool Optional, Version MinVersion)
    {
        public bool IsWebView2 => Name == ExternalPackageNames.WebView2;
    }
}
