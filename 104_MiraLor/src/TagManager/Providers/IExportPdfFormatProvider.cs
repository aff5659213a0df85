/*
 * Contract giving the format strings used for the two PDF export targets.
 */
namespace MiraLor.TagManager.Providers;

public interface IExportPdfFormatProvider
{
    string GetExportToWordFormat();
    string GetExportToExcelFormat();
}
