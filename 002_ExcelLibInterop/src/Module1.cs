/// <summary>
/// The wrapper's global helpers around the spreadsheet engine's records.
/// </summary>
internal partial class Module1
{
  /// <summary>
  /// Copies a whole number-format record from source to destination.
  /// </summary>
  internal static unsafe void cmm(quarefen.excel.NumberFormatUIData* destination, quarefen.excel.NumberFormatUIData* source)
  {
    System.Buffer.MemoryCopy(source, destination, sizeof(quarefen.excel.NumberFormatUIData), sizeof(quarefen.excel.NumberFormatUIData));
  }
}
