namespace ExcelLibInterop
{
  /// <summary>
  /// The choices of a paste special: which component of the copied cells, and whether blanks are skipped and rows and
  /// columns swapped.
  /// </summary>
  public class PasteOptions
  {
    public EDocComponent component;

    public bool skipBlanks;

    public bool transpose;

    public PasteOptions(EDocComponent component)
    {
      this.component = component;
    }
  }
}
