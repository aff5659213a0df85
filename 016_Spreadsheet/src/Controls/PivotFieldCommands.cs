using System.Windows.Input;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// The commands on a field of a pivot table's area (PivotAxisFieldsControl binds them; their parameter is the field):
    /// move it within its area, to another area, remove it, or open its settings.
    /// </summary>
    public static class PivotFieldCommands
    {
        public static RoutedUICommand MoveUp { get; } = new RoutedUICommand("Move Up", nameof(MoveUp), typeof(PivotFieldCommands));
        public static RoutedUICommand MoveDown { get; } = new RoutedUICommand("Move Down", nameof(MoveDown), typeof(PivotFieldCommands));
        public static RoutedUICommand MoveToStart { get; } = new RoutedUICommand("Move to Beginning", nameof(MoveToStart), typeof(PivotFieldCommands));
        public static RoutedUICommand MoveToEnd { get; } = new RoutedUICommand("Move to End", nameof(MoveToEnd), typeof(PivotFieldCommands));
        public static RoutedUICommand RemoveField { get; } = new RoutedUICommand("Remove Field", nameof(RemoveField), typeof(PivotFieldCommands));
        public static RoutedUICommand MoveToFilters { get; } = new RoutedUICommand("Move to Filters", nameof(MoveToFilters), typeof(PivotFieldCommands));
        public static RoutedUICommand MoveToColumns { get; } = new RoutedUICommand("Move to Columns", nameof(MoveToColumns), typeof(PivotFieldCommands));
        public static RoutedUICommand MoveToRows { get; } = new RoutedUICommand("Move to Rows", nameof(MoveToRows), typeof(PivotFieldCommands));
        public static RoutedUICommand MoveToValues { get; } = new RoutedUICommand("Move to Values", nameof(MoveToValues), typeof(PivotFieldCommands));
        public static RoutedUICommand FieldSettings { get; } = new RoutedUICommand("Field Settings", nameof(FieldSettings), typeof(PivotFieldCommands));
    }
}
