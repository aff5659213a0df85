/*
 * Gets and sets the saved column layout of a grid view.
 */
using System.Collections.Generic;

namespace OfficeSuite.Mail.Wpf.Core
{
    interface IGridViewSettings
    {
        IEnumerable<ColumnDefinition> ColumnDefinitions { get; set; }
    }
}
