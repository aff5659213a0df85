using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Firebase.Cloud.Messaging.Base;
using Firebase.Cloud.Messaging.EventArguments;
using Firebase.Cloud.Messaging.Network;
using Firebase.Cloud.Messaging.Url;
using Google.Protobuf;
using McsProto;

namespace Firebase.Cloud.Messaging.Engine
{
    /// <summary>
    /// The TLS connection to the push service. Each connect writes the protocol version and the
    /// login request that the builder gives; then every message travels as its kind (one byte), its
    /// length (a varint) and its bytes. A lost connection, a reset or a network that comes back
    /// connects again, after the back-off policy's delay when connecting failed.
    /// </summary>
    public class GcmConnection : IConnection
    {
        private const byte ProtocolVersion = 1;

        private readonly GUrl url;
        private readonly SequencedTaskRunner taskRunner;
        private readonly NetworkConnectionTracker networkConnectionTracker;
        private readonly IBackoffPolicy backoffPolicy;
        private readonly LoginRequestBuilder loginRequestBuilder;
        private readonly ProtoSentCallback protoSentCallback;
        private readonly IFirebaseLog log;
        private readonly object writeLock = new object();
        private CancellationTokenSource cts;
        private TcpClient tcpClient;
        private Stream stream;
        private bool loggedIn;
        private bool disposed;

        public GcmConnection(GUrl url, SequencedTaskRunner taskRunner, NetworkConnectionTracker networkConnectionTracker, IBackoffPolicy backoffPolicy,
            LoginRequestBuilder loginRequestBuilder, ProtoSentCallback protoSentCallback, IFirebaseLog log)
        {
            this.url = url;
            this.taskRunner = taskRunner;
            this.networkConnectionTracker = networkConnectionTracker;
            this.backoffPolicy = backoffPolicy;
            this.loginRequestBuilder = loginRequestBuilder;
            this.protoSentCallback = protoSentCallback;
            this.log = log;
            this.networkConnectionTracker.NetworkChanged += OnNetworkChanged;
        }

        public event EventHandler<ProtoMessageEventArgs> MessageReceived;

        public event EventHandler Connected;

        public event EventHandler Disconnected;

        public void Connect()
        {
            ThrowIfDisposed();
            cts?.Cancel();
            cts = new CancellationTokenSource();
            CancellationToken cancellationToken = cts.Token;
            Task.Run(() => ConnectLoop(cancellationToken));
        }

        public void SendMessage(IMessage message)
        {
            MCSProtoTag tag = message.GetMCSProtoTag() ?? throw new ArgumentException($"{message.GetType().Name} is not a message of the connection");
            try
            {
                lock (writeLock)
                {
                    WriteMessage(stream ?? throw new IOException("not connected"), tag, message);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                log.Warn($"Writing {tag} failed: {ex.Message}");
                CloseSocket();
                return;
            }

            taskRunner.Post(() => protoSentCallback());
        }

        public void SignalConnectionReset(ConnectionResetReason reason)
        {
            log.Info($"Connection reset: {reason}.");
            // Closing the socket ends the reading, after which the connection is opened again.
            CloseSocket();
        }

        public bool IsEndpointReachable() => loggedIn && stream != null;

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                networkConnectionTracker.NetworkChanged -= OnNetworkChanged;
                cts?.Cancel();
                CloseSocket();
            }
        }

        private async Task ConnectLoop(CancellationToken cancellationToken)
        {
            ulong failedAttempts = 0;
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    var client = new TcpClient();
                    await client.ConnectAsync(url.Host, url.Port).ConfigureAwait(false);
                    var sslStream = new SslStream(client.GetStream());
                    await sslStream.AuthenticateAsClientAsync(url.Host).ConfigureAwait(false);
                    lock (writeLock)
                    {
                        tcpClient = client;
                        stream = sslStream;
                        stream.WriteByte(ProtocolVersion);
                        WriteMessage(stream, MCSProtoTag.LoginRequestTag, loginRequestBuilder());
                    }

                    failedAttempts = 0;
                    ReadMessages(sslStream, cancellationToken);
                }
                catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
                {
                    log.Warn($"Connection to {url.Host}:{url.Port} lost: {ex.Message}");
                    failedAttempts++;
                }

                CloseSocket();
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                try
                {
                    await Task.Delay(backoffPolicy.RetryDelay(failedAttempts == 0 ? 1 : failedAttempts), cancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Reads until the connection ends; the first message, the login response, makes the
        /// connection usable.
        /// </summary>
        private void ReadMessages(Stream input, CancellationToken cancellationToken)
        {
            ReadByte(input);
            while (!cancellationToken.IsCancellationRequested)
            {
                var tag = (MCSProtoTag)ReadByte(input);
                int size = ReadVarint(input);
                byte[] bytes = new byte[size];
                for (int read = 0; read < size;)
                {
                    int count = input.Read(bytes, read, size - read);
                    if (count == 0)
                    {
                        throw new EndOfStreamException();
                    }

                    read += count;
                }

                IMessage message = Parse(tag, bytes);
                if (message == null)
                {
                    log.Warn($"Dropping a message of unknown kind {(int)tag}.");
                    continue;
                }

                if (message is LoginResponse && !loggedIn)
                {
                    loggedIn = true;
                    taskRunner.Post(() => Connected?.Invoke(this, EventArgs.Empty));
                }

                taskRunner.Post(() => MessageReceived?.Invoke(this, new ProtoMessageEventArgs(message)));
            }
        }

        private static IMessage Parse(MCSProtoTag tag, byte[] bytes) => tag switch
        {
            MCSProtoTag.HeartbeatPingTag => HeartbeatPing.Parser.ParseFrom(bytes),
            MCSProtoTag.HeartbeatAckTag => HeartbeatAck.Parser.ParseFrom(bytes),
            MCSProtoTag.LoginRequestTag => LoginRequest.Parser.ParseFrom(bytes),
            MCSProtoTag.LoginResponseTag => LoginResponse.Parser.ParseFrom(bytes),
            MCSProtoTag.CloseTag => Close.Parser.ParseFrom(bytes),
            MCSProtoTag.IqStanzaTag => IqStanza.Parser.ParseFrom(bytes),
            MCSProtoTag.DataMessageStanzaTag => DataMessageStanza.Parser.ParseFrom(bytes),
            MCSProtoTag.StreamErrorStanzaTag => StreamErrorStanza.Parser.ParseFrom(bytes),
            _ => null,
        };

        private static void WriteMessage(Stream output, MCSProtoTag tag, IMessage message)
        {
            byte[] bytes = message.ToByteArray();
            output.WriteByte((byte)tag);
            for (uint size = (uint)bytes.Length; ; size >>= 7)
            {
                if (size < 0x80)
                {
                    output.WriteByte((byte)size);
                    break;
                }

                output.WriteByte((byte)(size | 0x80));
            }

            output.Write(bytes, 0, bytes.Length);
            output.Flush();
        }

        private static int ReadByte(Stream input)
        {
            int value = input.ReadByte();
            return value >= 0 ? value : throw new EndOfStreamException();
        }

        private static int ReadVarint(Stream input)
        {
            int result = 0;
            for (int shift = 0; shift < 32; shift += 7)
            {
                int b = ReadByte(input);
                result |= (b & 0x7f) << shift;
                if ((b & 0x80) == 0)
                {
                    return result;
                }
            }

            throw new InvalidDataException("message size too long");
        }

        private void CloseSocket()
        {
            bool wasLoggedIn = loggedIn;
            lock (writeLock)
            {
                loggedIn = false;
                stream?.Dispose();
                stream = null;
                tcpClient?.Close();
                tcpClient = null;
            }

            if (wasLoggedIn)
            {
                taskRunner.Post(() => Disconnected?.Invoke(this, EventArgs.Empty));
            }
        }

        private void OnNetworkChanged(object sender, NetworkChangedEventArgs e)
        {
            if (e.IsAvailable && !disposed)
            {
                SignalConnectionReset(ConnectionResetReason.NETWORK_CHANGE);
            }
        }

        private void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }
    }
}
