namespace QuareFen.Windows.Threading;

/// <summary>
/// Sends numbers to the other processes of the suite and raises MessageReceived for those sent to this one.
/// </summary>
public interface ICrossProcessDataBroadcaster : ICrossProcessDataSender, ICrossProcessDataReceiver, IDisposable
{
}
