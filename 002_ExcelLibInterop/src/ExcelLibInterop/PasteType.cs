/*
 * Copy, cut and fill paste modes, numbered 0 to 2.
 */
namespace ExcelLibInterop
{
  public enum PasteType
  {
    ptCopy,
    ptCut,
    ptFill
  }
}
