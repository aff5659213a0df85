namespace Spreadsheet.EventSources
{
    /// <summary>
    /// The sheet view's input mode that a ModeEventArgs names: none, or the format painter, whose cancel request
    /// the view raises.
    /// </summary>
    internal enum CurrentMode
    {
        None,
        FormatPainter
    }
}
