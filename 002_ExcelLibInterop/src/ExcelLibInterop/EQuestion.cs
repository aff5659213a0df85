namespace ExcelLibInterop
{
  /// <summary>
  /// The buttons of a question the spreadsheet engine asks through its viewer.
  /// </summary>
  public enum EQuestionButtons
  {
    YesNo,
    YesNoCancel,
    YesNoSkipNo,
    RetryCancel
  }

  /// <summary>
  /// The answer the viewer hands back to a question of the spreadsheet engine (No2: the second "no" of
  /// YesNoSkipNo).
  /// </summary>
  public enum EQuestionResult
  {
    Cancel,
    Yes,
    No,
    No2,
    Ok
  }
}
