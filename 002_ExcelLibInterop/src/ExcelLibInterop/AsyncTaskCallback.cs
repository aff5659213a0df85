namespace ExcelLibInterop
{
  /// <summary>
  /// The program's side of a long task of the spreadsheet engine: Start before it runs (false: don't run), the
  /// progress display to report to (or null), an error code, and End with the result.
  /// </summary>
  public interface AsyncTaskCallback
  {
    bool Start();

    ProgressBar Progress();

    void SetError(int error);

    void End(bool result);
  }

  /// <summary>
  /// Where the spreadsheet engine reports a long task's progress; each call answers true when the user has cancelled.
  /// </summary>
  public interface ProgressBar
  {
    bool Start(string descr);

    bool SetDescription(string descr);

    bool Progress(double val);

    bool ChangeState(bool indetermined);

    void End();
  }
}
