namespace ExcelLibInterop
{
  /// <summary>
  /// The engine reports a long operation through it: Start, then Track or Increase with the progress and Detail
  /// with a description, then Finish. A call that returns false asks the engine to stop the operation.
  /// </summary>
  public abstract class AsyncProgressTracker
  {
    public abstract bool Start(AsyncOperationType operation);

    public abstract bool Detail(string value);

    public abstract void Track(uint value);

    public abstract bool Track();

    public abstract bool Track(double value);

    public abstract bool Increase(uint value);

    public abstract bool Finish(bool succeeded);
  }
}
