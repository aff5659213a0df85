using System.Collections.Generic;

namespace ExcelLibInterop
{
  /// <summary>
  /// Receives the engine's crash-report events with their data; the suite derives its reporter from it.
  /// </summary>
  public abstract class ICrashlytics
  {
    public abstract void sendEvent(string message, Dictionary<string, object> data);
  }
}
