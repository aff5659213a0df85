/*
 * Holds the grid's column definitions as a settable sequence that is replaced as a whole.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface IGridViewSettings
{
    IEnumerable<IGridViewColumnDefinition> ColumnDefinitions { get; set; }
}
