/*
 * Eleven border presets spanning none, all, outside, thick and single-edge combinations; NoBorder
 * is zero, hence the default.
 */
namespace Spreadsheet.ViewModels
{
    internal enum PredefinedBorders
    {
        NoBorder, 
        AllBorders,
        OutsideBorders, 
        ThickBoxBorders, 
        ThickBottomBorder, 
        TopAndBottomBorder, 
        TopAndThickBottomBorder,
        TopBorder, 
        BottomBorder, 
        LeftBorder,
        RightBorder
    }
}
