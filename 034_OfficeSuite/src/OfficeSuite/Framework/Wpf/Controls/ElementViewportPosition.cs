/*
 * Where an element lies relative to a viewport, or None.
 */
namespace OfficeSuite.Framework.Wpf.Controls;

public enum ElementViewportPosition
{
    None,
    BeforeViewport,
    PartiallyInViewport,
    CompletelyInViewport,
    AfterViewport
}
