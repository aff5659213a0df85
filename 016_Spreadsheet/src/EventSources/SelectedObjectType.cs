namespace Spreadsheet.EventSources
{
    /// <summary>
    /// Which selected object asks for a redraw (OnSelectedObjectNeedsRedraw's value): the chart panels' previews name the chart editor.
    /// </summary>
    public enum SelectedObjectType
    {
        ChartEditor
    }
}
