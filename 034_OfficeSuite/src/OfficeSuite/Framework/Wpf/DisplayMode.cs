/*
 * Display modes passed to ICompactControl.OnDisplayModeChanged.
 */
namespace OfficeSuite.Framework.Wpf;

public enum DisplayMode
{
    Expanded,
    Compact,
    Floating,
    MultiCompact,
    Full,
    Overlay,
    CompactOnly,
    ExpandedAndCompact,
    ExpandedOverlay,
}
