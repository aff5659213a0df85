namespace ExcelLibInterop
{
  /// <summary>
  /// A cell of a sheet, by zero-based row and column, as the engine hands it out and takes it back.
  /// </summary>
  public class CellAddress
  {
    public CellAddress()
    {
    }

    public CellAddress(int row, int col)
    {
      Row = row;
      Col = col;
    }

    public int Row { get; set; }

    public int Col { get; set; }

    /// <summary>
    /// True when the other address names the same row and column.
    /// </summary>
    public bool IsEqual(CellAddress other)
    {
      return other != null && other.Row == Row && other.Col == Col;
    }
  }
}
