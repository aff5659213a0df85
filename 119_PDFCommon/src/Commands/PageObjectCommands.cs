namespace PDFCommon.Commands
{
    using System.Windows.Input;

    /// <summary>The commands of the page content's properties pane (PageObjectPropertiesView): flips and turns of the selected content.</summary>
    public static class PageObjectCommands
    {
        public static RoutedUICommand FlipHorizontally { get; } = new RoutedUICommand("Flip Horizontally", nameof(FlipHorizontally), typeof(PageObjectCommands));

        public static RoutedUICommand FlipVertically { get; } = new RoutedUICommand("Flip Vertically", nameof(FlipVertically), typeof(PageObjectCommands));

        public static RoutedUICommand RotateClockwise { get; } = new RoutedUICommand("Rotate Clockwise", nameof(RotateClockwise), typeof(PageObjectCommands));

        public static RoutedUICommand RotateCounterclockwise { get; } = new RoutedUICommand("Rotate Counterclockwise", nameof(RotateCounterclockwise), typeof(PageObjectCommands));
    }
}
