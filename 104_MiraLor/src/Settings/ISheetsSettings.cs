/*
 * Read-write flag for whether the formula box is expanded.
 */
namespace MiraLor.Settings
{
    public interface ISheetsSettings
    {
        bool IsFormulaBoxExpanded { get; set; }
    }
}
