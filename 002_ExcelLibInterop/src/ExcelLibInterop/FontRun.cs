namespace ExcelLibInterop
{
  /// <summary>
  /// One run of a cell's rich text as the engine hands it out: the Font that applies from character Pos on, up to
  /// the next run.
  /// </summary>
  public class FontRun
  {
    public int Pos { get; set; }

    public Font Font { get; set; }
  }

  /// <summary>
  /// A piece of a cell's text with its font (Format null: the paragraph's font).
  /// </summary>
  public class FormattedTextRun
  {
    public string Text { get; set; }

    public Font Format { get; set; }
  }
}
