using ExcelLibInterop;
using Spreadsheet.Utils;
using System.Text.Json.Serialization;

namespace Spreadsheet.Serialization
{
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
    public partial class JsonSourceGenerationContext : JsonSerializerContext
    {
    }
}
