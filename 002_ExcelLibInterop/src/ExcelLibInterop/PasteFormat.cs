/*
 * Three paste formatting choices, with Default as value zero.
 */
namespace ExcelLibInterop
{
  public enum PasteFormat
  {
    Default,
    Special,
    IgnoreSrcFormat
  }
}
