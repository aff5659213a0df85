namespace ExcelLibInterop
{
  /// <summary>
  /// The borders part of a cell format, as the engine hands it out and takes it back: an edge left null is unchanged
  /// (and, handed out, mixed across the selection).
  /// </summary>
  public class Borders
  {
    public Border Top { get; set; }

    public Border Bottom { get; set; }

    public Border Left { get; set; }

    public Border Right { get; set; }

    public Border DiagonalLeft { get; set; }

    public Border DiagonalRight { get; set; }

    public Borders Clone() => new Borders { Top = Copy(Top), Bottom = Copy(Bottom), Left = Copy(Left), Right = Copy(Right), DiagonalLeft = Copy(DiagonalLeft), DiagonalRight = Copy(DiagonalRight) };

    private static Border Copy(Border border) => border == null ? null : new Border { Style = border.Style, Weight = border.Weight, Color = border.Color };
  }
}
