/*
 * The settable Index, double Width and Name of one grid view column.
 */
namespace OfficeSuite.Organizer.Wpf.Core;

public interface IGridViewColumnDefinition
{
    int Index { get; set; }

    double Width { get; set; }

    string Name { get; set; }
}
