/*
 * Lists four ruler thumb kinds; General, first, is the default value.
 */
namespace OfficeSuite.Wpf.Controls.Rulers
{
    public enum RulerThumbTypes
    {
        General,
        TableBorders,
        Columns,
        Tabs
    }
}
