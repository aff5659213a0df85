/*
 * Choice between horizontal and vertical layout orientation.
 */
namespace OfficeSuite.Framework.Wpf.Enums
{
    public enum LayoutOrientationType
    {
        Horizontal,
        Vertical
    }
}
