/*
 * Splits cross-process messaging into a sender, a receiver and a broadcaster factory. The sender
 * sends long values, optionally aimed at one receiver process type and optionally delivered to its
 * own process too. The receiver raises MessageReceived, and the factory creates broadcasters
 * either unnamed or by name.
 */
using System;

namespace QuareFen.Windows.Threading;

public interface ICrossProcessDataSender
{
    void Send(long data, bool broadcastToSelf = false);
    
    void Send(long data, int receiverProcessType, bool broadcastToSelf = false);
}

public interface ICrossProcessDataReceiver
{
    event EventHandler<Message> MessageReceived;
}

public interface ICrossProcessDataBroadcasterFactory
{
    ICrossProcessDataBroadcaster CreateCrossProcessDataBroadcaster();

    ICrossProcessDataBroadcaster CreateCrossProcessDataBroadcaster(string name);
}
