namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// How a reference picked while a dialog browses the sheet is written: relative (A1), absolute ($A$1), or
    /// absolute with its sheet ('Sheet1'!$A$1), where names are not resolved.
    /// </summary>
    public enum BrowseForReferenceMode
    {
        Relative,
        Absolute,
        AbsoluteFull
    }
}
