/*
 * Categories of shape options, from fill and stroke through to chart settings.
 */
namespace MiraLor.Controls;

public enum ShapeOptions
{
    FillAndStroke,
    Effects,
    SizeAndLayout,
    Picture,
    Size,
    Layout,
    Chart
}
