using ExcelLibInterop;
using Spreadsheet.Utils;
using System.Text.Json.Serialization;

namespace Spreadsheet.Serialization
{
    /// <summary>
    /// The spreadsheet's settings objects as JSON. Named apart from the other parts' contexts: the source generator
    /// drops every context when two share a class name.
    /// </summary>
    [JsonSerializable(typeof(MarginSettings))]
    [JsonSerializable(typeof(PrintScaleSettings))]
    [JsonSerializable(typeof(PageSettings))]
    [JsonSerializable(typeof(EnterKeyDirectionSetting))]
    [JsonSerializable(typeof(CanInsertPasteCellsSetting))]
    [JsonSerializable(typeof(AutoCompleteSettings))]
    [JsonSerializable(typeof(UseLocalizedFunctionsSettings))]
    [JsonSerializable(typeof(ShowLocalizationSettingsBanderolSettings))]
    [JsonSerializable(typeof(DocumentThemeSettings))]
    [JsonSerializable(typeof(ShowFocusCellSettings))]
    [JsonSerializable(typeof(FocusCellColorSettings))]
    [JsonSerializable(typeof(FindAndReplaceSettings))]
    [JsonSerializable(typeof(ScaleContentToLocalePaperSettings))]
    [JsonSerializable(typeof(ErrorCheckingSettings))]
    [JsonSerializable(typeof(KeepDatesBetweenWorkbooksSettings))]
    public partial class SheetsJsonSourceGenerationContext : JsonSerializerContext
    {
    }
}
