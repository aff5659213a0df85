using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks.Dataflow;
using SharedMemory;
using QuareFen.Threading;
using QuareFen.Logging;
using QuareFen.Core;
using QuareFen.Diagnostics;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows.Threading
{
#nullable enable

    /// <summary>Broadcasts data to other processes.</summary>
    public class CrossProcessDataBroadcaster : ICrossProcessDataBroadcaster, ICrossProcessDataReceiver, ICrossProcessDataSender, IDisposable
    {
        /// <summary>
        /// Milliseconds a write waits for a free node in the receiver's ring before the message is
        /// dropped.
        /// </summary>
        private const int writeTimeout = 100;
        /// <summary>
        /// Bit in this process's registration flags. It is set once the own channel is open and
        /// cleared on dispose; senders only write to processes that have it set.
        /// </summary>
        private const ulong broadcasterFlagMask = 1; 
        /// <summary>
        /// Each receiver's ring holds 100 Message-sized nodes.
        /// </summary>
        private const int nodesCount = 100;

        public const int BroadcastToAllProcessTypes = -1;

        private readonly string name;
        private readonly ILogger logger;
        private readonly IProcessRegistry processRegistry;

        private long disposedValue;
        public event EventHandler<Message>? MessageReceived;

        private Task receiveDataTask;
        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// Keyed by the receiver's pid. It is touched only by actions run one at a time by the
        /// sender loop, so it takes no lock.
        /// </summary>
        private readonly Dictionary<long, ClientInfo> clients = new Dictionary<long, ClientInfo>();
        private readonly BufferBlock<Action> actionQueue = new BufferBlock<Action>(new ExecutionDataflowBlockOptions() { MaxDegreeOfParallelism = 1 });

        /// <summary>
        /// Initializes a new instance of the <see cref="CrossProcessDataBroadcaster"/> class.
        /// </summary>
        /// <param name="logger">The logger instance to be used for logging errors and information. Must not be null.</param>
        /// <param name="processRegistry">The process registry instance used to identify processes for data transmission. Processes that are terminated are
        /// automatically unregistered. Must not be null.</param>
        public CrossProcessDataBroadcaster(ILogger logger, IProcessRegistry processRegistry)
            : this("ProcessBroadcaster", logger, processRegistry)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CrossProcessDataBroadcaster"/> class.
        /// </summary>
        /// <param name="name">The base name given to the cross-process message buffer, which will be prefixed with "Local\".</param>
        /// <param name="logger">The logger instance to be used for logging errors and information. Must not be null.</param>
        /// <param name="processRegistry">The process registry instance used to identify processes for data transmission. Processes that are terminated are
        /// automatically unregistered. Must not be null.</param>
        public CrossProcessDataBroadcaster(string name, ILogger logger, IProcessRegistry processRegistry) : base()
        {
            // Each process's channel is this name plus its pid, e.g.
            // "Local\ProcessBroadcaster1234" for pid 1234, in the session-local namespace.
            this.name = "Local\\" + name;
            this.logger = logger;
            this.processRegistry = processRegistry;

            // LongRunning gives the receiver a dedicated thread, since it blocks in the read loop
            // until cancelled.
            receiveDataTask = Task.Factory.StartNew(() => OpenChannelAndStartReceiveData(cts.Token), cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// Sends data to all other processes. 
        /// </summary>
        /// <param name="data"></param>
        /// <param name="broadcastToSelf"></param>
        public void Send(long data, bool broadcastToSelf = false)
        {
            CheckDisposed();

            // Sends are queued, not run here, so all channel and client work stays on the sender
            // loop. That loop starts only after the own channel is opened or given up on, which
            // can take about 11 s.
            actionQueue.Post(() => SendInternal(data, BroadcastToAllProcessTypes, broadcastToSelf));
        }

        /// <summary>
        /// Sends a value to a specific process type.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="receiverProcessType"></param>
        /// <param name="broadcastToSelf"></param>
        public void Send(long data, int receiverProcessType, bool broadcastToSelf = false)
        {
            CheckDisposed();

            actionQueue.Post(() => SendInternal(data, receiverProcessType, broadcastToSelf));
        }

        private void SendInternal(long data, int receiverProcessType, bool broadcastToSelf)
        {
            var currentProcess = processRegistry.CurrentProcessRegistration;
            var message = new Message(data, currentProcess.Id, currentProcess.Type, currentProcess.Pid);
            var registeredPids = new HashSet<long>();
            foreach (var otherProcess in processRegistry.GetProcesses())
            {
                // This is the target's pid. It keys the client entry and suffixes the channel
                // name.
                long currentProcessId = otherProcess.Pid;
                registeredPids.Add(currentProcessId);

                if (receiverProcessType != BroadcastToAllProcessTypes && otherProcess.Type != receiverProcessType)
                {
                    // skip the current process if the receiver process type is different from the target process type
                    continue;
                }

                // A process without the flag has no channel open or has disposed it. Dropping its
                // entry also clears its failure count, so it is retried once flagged again.
                if (!IsBroadcastEnabled(otherProcess))
                {

                    // if the process is not a receiver, we can remove it from the clients dictionary
                    DisposeAndRemoveClientInfo(currentProcessId);
                    continue;
                }

                // DataBroadcastReceiver are not intereseted in messages from current process
                if (!broadcastToSelf && currentProcess == otherProcess)
                {
                    // skip the current process if broadcastToSelf is false
                    continue;
                }

                PrepareAndSendMessage(currentProcessId, otherProcess, message);
            }

            // Entries of processes that are no longer registered are disposed and removed.
            foreach (var pid in new List<long>(clients.Keys))
            {
                if (!registeredPids.Contains(pid))
                    DisposeAndRemoveClientInfo(pid);
            }
        }

        private void PrepareAndSendMessage(long currentProcessId, ProcessRegistration processRegistration, Message message)
        {
            // Retrieve or create a message channel for the current processId
            ClientInfo channelInfo = GetOrCreateClientInfo(currentProcessId);

            InitializeMessageChannelIfNecessary(channelInfo, currentProcessId, processRegistration);

            // if the channel is still faulty, we skip sending the message
            if (channelInfo.MessageChannel != null)
            {
                // Write message to message channel
                SendMessage(message, channelInfo.MessageChannel);
            }
        }

        private void DisposeAndRemoveClientInfo(long currentProcessId)
        {
            if (clients.TryGetValue(currentProcessId, out ClientInfo? item))
            {
                item.MessageChannel?.Dispose();
                clients.Remove(currentProcessId);
            }
        }

        private ClientInfo GetOrCreateClientInfo(long currentProcessId)
        {
            if (!clients.TryGetValue(currentProcessId, out ClientInfo? channelInfo))
            {
                // create the client info if it doesn't exist
                channelInfo = new ClientInfo();
                clients.Add(currentProcessId, channelInfo);
            }
            return channelInfo;
        }

        private void InitializeMessageChannelIfNecessary(ClientInfo clientInfo, long currentProcessId, ProcessRegistration processRegistration)
        {
            // A faulted entry is never retried until it is removed after its flag clears.
            if (!clientInfo.IsFaultedMessageChannel && clientInfo.MessageChannel == null)
            {
                try
                {
                    var messageChannelName = GetChannelName(currentProcessId);
                    // This constructor opens an existing buffer and throws FileNotFoundException
                    // when the receiver has not created it.
                    clientInfo.MessageChannel = new CircularBuffer(messageChannelName);
                }
                catch (FileNotFoundException)
                {
                    // Handle the case where the channel cannot be opened
                    // This might be due to the channel not being created yet
                    // or the process not being registered.
                    // We can ignore this exception and continue.
                }

                if (clientInfo.MessageChannel == null)
                {
                    // If the message channel is still null, we need to handle this case
                    HandleMessageChannelFailure(clientInfo, processRegistration);
                }
            }
        }

        private void HandleMessageChannelFailure(ClientInfo clientInfo, ProcessRegistration processRegistration)
        {
            // At most one failure counts per 500 ms, so a burst of sends cannot fault a channel at
            // once. Reaching the fault limit takes at least about 1.5 s of failures.
            clientInfo.TryIncrementFailureCount();
            if (clientInfo.IsFaultedMessageChannel)
            {
                logger.LogWarn($"CrossProcessDataBroadcaster({name}): Process ({processRegistration}) failed to respond after multiple attempts. Further attempts to open its message channel will not be initiated.");
                clientInfo.MessageChannel?.Dispose();
                clientInfo.MessageChannel = null;
            }
        }

        private void SendMessage(Message message, CircularBuffer channel)
        {
            try
            {
                // The return value is ignored, so a message that finds the ring still full after
                // the timeout is lost.
                channel.Write(ref message, writeTimeout);
            }
            catch (ArgumentOutOfRangeException)
            {
                // no action
            }
        }

        private bool IsBroadcastEnabled(ProcessRegistration processRegistration)
            => (processRegistration.Flags & broadcasterFlagMask) != 0;

        private async Task StartEventSenderLoop(CancellationToken cancellationToken)
        {
            try
            {
                // The queue is never completed here, so this loop ends only through cancellation.
                while (await actionQueue.OutputAvailableAsync(cancellationToken))
                {
                    var action = await actionQueue.ReceiveAsync();
                    try
                    {
                        action?.Invoke();
                    }
                    catch (Exception ex)
                    {
                        // log and continue with the next queued action
                        logger.LogError("Error occurred while executing a queued send action.", ex);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation requested, exit the loop
            }
        }

        private void EnterEventReceiverLoop(CircularBuffer messageChannel, CancellationToken cancellationToken)
        {
            // The read timeout in milliseconds bounds how long cancellation takes to be noticed,
            // about 1 s.
            const int ticks = 1000;
            Message message;

            while (!cancellationToken.IsCancellationRequested)
            {
                if (messageChannel.Read(out message, ticks) > 0)
                {
                    try
                    {
                        // Handlers run on the receiver thread. A slow handler stops reading, and
                        // senders then time out on a full ring.
                        MessageReceived?.Invoke(this, message);
                    }
                    catch (Exception ex)
                    {
                        // log and ignore event handler exceptions
                        logger.LogError("Error occurred while executing an event handler.", ex);
                    }
                }
            }
        }

        private void OpenChannelAndStartReceiveData(CancellationToken cancellationToken)
        {
            try
            {
                Thread.CurrentThread.Name = $"CrossProcessDataReceiver({name})";
            }
            catch (InvalidOperationException)
            {
                // Thread name can be set only once. If the thread has already a name, we can ignore this exception.
            }
            using CircularBuffer? messageChannel = OpenMessageChannelForThisProcess(cancellationToken);
            if (messageChannel != null)
            {
                // Acknowledge.
                // signal other processes that this process is ready to receive messages
                // currently it will be used so that the data sender will try to find the process registration message channel
                processRegistry.SetCurrentProcessFlags(broadcasterFlagMask);
            }

            // Start sender loop
            StartEventSenderLoop(cancellationToken).Forget(logger);

            if (messageChannel != null)
            {
                EnterEventReceiverLoop(messageChannel, cancellationToken);
            }
            else
            {
                logger.LogError($"Failed to open message channel with name:{name}");
            }

            logger.LogInfo($"CrossProcessDataReceiver:{name} exit.");
        }

        private CircularBuffer? OpenMessageChannelForThisProcess(CancellationToken cancellationToken)
        {
            var currentProcess = processRegistry.CurrentProcessRegistration;

            const int maxRetries = 10;
            int value = 0;
            CircularBuffer? channel = null;

            // Up to 11 attempts with a 1 s delay after each failure, about 11 s before giving up.
            while (value <= maxRetries && !cancellationToken.IsCancellationRequested)
            {
                channel = CreateMessageChannelForThisProcess(currentProcess.Pid);
                if (channel != null)
                {
                    logger.LogInfo($"CrossProcessDataBroadcaster: Opened MessageChannel with name:'{name}' for processId {currentProcess.Pid} with regId:{currentProcess.Id}.");
                    return channel;
                }

                try
                {
                    value++;
                    Task.Delay(1000, cancellationToken).GetAwaiter().GetResult();
                }
                catch (OperationCanceledException)
                {
                    // cancellation requested, exit the loop and cleanup.
                    break;
                }
            }
            return null;
        }

        private string GetChannelName(long id) => name + id.ToString();

        private CircularBuffer? CreateMessageChannelForThisProcess(long id)
        {
            string channelName = GetChannelName(id);
            try
            {
                // This constructor creates the buffer and throws IOException if one with this name
                // already exists. Each node is sized to exactly one Message.
                var messageChannel = new CircularBuffer(channelName, nodesCount, Marshal.SizeOf<Message>());
                return messageChannel;
            }
            catch (IOException)
            {
                logger.LogError($"Message channel with the same name exists. {channelName}");
            }
            catch (ArgumentOutOfRangeException)
            {
                logger.LogError($"Unable to open message channel. Reduce nodeBufferCount {channelName}");
            }
            return null;
        }

        private void CheckDisposed()
        {
            if (Interlocked.Read(ref disposedValue) == 1)
                throw new ObjectDisposedException(GetType().Name);
        }
        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            // The exchange lets only the first Dispose call, from any thread, do the cleanup.
            if (Interlocked.CompareExchange(ref disposedValue, 1, 0) == 0)
            {
                if (disposing)
                {
                    // Release managed resources
                    using (var completedEvent = new ManualResetEventSlim(false))
                    {
                        // Cleanup is queued behind pending sends so the channels are disposed on
                        // the thread that owns them.
                        actionQueue.Post(() =>
                        {
                            try
                            {
                                foreach (var channelInfo in clients.Values)
                                {
                                    channelInfo.MessageChannel?.Dispose();
                                    channelInfo.MessageChannel = null;
                                }
                            }
                            finally
                            {
                                // Clearing the flag makes other senders drop their entry for this
                                // process.
                                processRegistry.ClearCurrentProcessFlags(broadcasterFlagMask);
                                completedEvent.Set();
                            }
                        });

                        // If the sender loop is not running yet, for example while the own channel
                        // is still being opened, this wait runs out after 1 s.
                        if (completedEvent.Wait(1000) == false)
                            logger.LogError("CrossProcessDataBroadcaster: wait for message channels dispose. Operation did not complete within the expected timeframe.");
                    }

                    // Cancellation comes after the wait so the sender loop is still alive to run
                    // the cleanup action.
                    cts.Cancel();
                    cts.Dispose();
                }
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this); // is ok to suppress the finalizer, as we don't have unmanaged resources which not handled via SafeHandle
        }
        #endregion
        private class ClientInfo
        {
            public CircularBuffer? MessageChannel { get; set; }
            private int numberOfFailures { get; set; } = 0;
            private DateTime lastFailureTime { get; set; }
            public bool TryIncrementFailureCount()
            {
                // lastFailureTime starts at DateTime.MinValue, so the first failure always counts.
                if (lastFailureTime.AddMilliseconds(500) < DateTime.UtcNow)
                {
                    numberOfFailures++;
                    lastFailureTime = DateTime.UtcNow;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Faulted after four counted failures.
            /// </summary>
            public bool IsFaultedMessageChannel => numberOfFailures > 3;
        }
    }
}
