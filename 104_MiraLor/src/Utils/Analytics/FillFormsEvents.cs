/*
 * Analytics event name for opening a file with fill forms.
 */
namespace MiraLor.Utils.Analytics;

public static class FillFormsEvents
{
    public const string opened_file_with_fill_forms = "opened_file_with_fill_forms";
}
