using System.Collections.Generic;

namespace ExcelLibInterop
{
  /// <summary>
  /// Receives the engine's analytics events with their data; the suite derives its tracker from it.
  /// </summary>
  public abstract class IAnalytics
  {
    public abstract void LogEvent(string eventName, Dictionary<string, object> data);
  }
}
