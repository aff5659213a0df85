/*
 * Paste operations, where poNone, value zero, applies none.
 */
namespace ExcelLibInterop
{
  public enum PasteOperationType
  {
    poNone,
    poAdd,
    poSubstract,
    poMultiply,
    poDivide
  }
}
