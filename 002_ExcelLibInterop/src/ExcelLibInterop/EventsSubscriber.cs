namespace ExcelLibInterop
{
  /// <summary>
  /// Receives the spreadsheet engine's document events (EventType: an EDocEvents value), on whatever thread the
  /// engine raises them; Release is called when the engine lets the subscriber go.
  /// </summary>
  public abstract class EventsSubscriber
  {
    public abstract bool OnEvent(int EventType, DocEventData data, string docId);

    public abstract void Release();
  }
}
