/*
 * Which point a position refers to: the top-left corner or the center.
 */
namespace MiraLor.Controls;

public enum PositionOrigin
{
    TopLeft,
    Center
}
