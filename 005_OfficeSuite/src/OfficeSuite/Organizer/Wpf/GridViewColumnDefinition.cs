/*
 * Column layout holding a grid view column's position, width and name; the constructor sets each
 * value and all three can be changed later.
 */
using OfficeSuite.Organizer.Wpf.Core;
namespace OfficeSuite.Organizer.Wpf;

public class GridViewColumnDefinition(int index, double width, string name) : IGridViewColumnDefinition
{
    public int Index { get; set; } = index;
    public double Width { get; set; } = width;
    public string Name { get; set; } = name;
}
