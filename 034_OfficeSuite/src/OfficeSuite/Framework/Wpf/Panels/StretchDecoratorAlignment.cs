/*
 * The four corner alignments used by the stretch decorator panel.
 */
namespace OfficeSuite.Framework.Wpf.Panels;

public enum StretchDecoratorAlignment
{
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight
}
