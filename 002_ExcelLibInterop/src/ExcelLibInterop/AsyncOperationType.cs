namespace ExcelLibInterop
{
  /// <summary>
  /// The kind of long engine operation (printing, repagination, …) that an AsyncProgressTracker is started for;
  /// the values are the engine's, and the suite's trackers hand them on without reading them.
  /// </summary>
  public enum AsyncOperationType
  {
  }
}
