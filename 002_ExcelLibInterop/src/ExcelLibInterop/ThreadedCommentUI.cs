namespace ExcelLibInterop
{
  /// <summary>
  /// One comment of a cell's comment thread, as the engine hands it out and takes it back: the cell, the comment's id,
  /// its author's id, its text and when it was written (DateTime.MinValue while it is not saved yet).
  /// </summary>
  public class ThreadedCommentUI
  {
    public int row;

    public int col;

    public System.Guid id;

    public System.Guid authorId;

    public string text;

    public System.DateTime datetime;
  }
}
