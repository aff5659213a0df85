namespace ExcelLibInterop
{
  /// <summary>
  /// Receives the engine's log lines; the suite derives its writer from it.
  /// </summary>
  public abstract class LogWriter
  {
    public abstract void WriteLog(string message);
  }
}
