using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Firebase.Cloud.Messaging;
using Firebase.Cloud.Messaging.Base;
using Firebase.Cloud.Messaging.Components.GcmDriver;
using Firebase.Cloud.Messaging.Engine;
using Firebase.Cloud.Messaging.EventArguments;
using Firebase.Cloud.Messaging.Monitoring;
using Google.Protobuf;
using McsProto;
using QuareFen.Storage.SQLite.Migrations;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Migrations;
using SynchronizerApp.DriveNotifications.Firebase;
using Xunit;
using StorageConfiguration = OfficeSuite.Tests.Synchronizer.StorageRepositoryTests.Configuration;

namespace OfficeSuite.Tests.SynchronizerApp
{
    using RegistrationInfo = Firebase.Cloud.Messaging.Components.GcmDriver.RegistrationInfo;

    /// <summary>
    /// The push-messaging client's protocol (MCSClient) over a connection that the test plays the
    /// server on, with the synchroniser's store on the GCM database that the migrations create.
    /// </summary>
    public class PushClientTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "officesuite-push-" + Guid.NewGuid().ToString("N"));
        private readonly GCMStore store;
        private readonly SequencedTaskRunner taskRunner = new SequencedTaskRunner();
        private readonly ServerSide server = new ServerSide();
        private readonly BlockingCollection<MCSMessage> received = new BlockingCollection<MCSMessage>();
        private readonly MCSClient client;
        private int errors;

        public PushClientTests()
        {
            Directory.CreateDirectory(folder);
            var configuration = new StorageConfiguration(folder);
            new MigrationsExecutor(new MigrationService(new SQLiteDbMigrationConnectionProvider(), null),
                new SynchronizerDatabaseDefinitionsProvider(new SyncMigrationsScriptLoader(), configuration)).Migrate();
            store = new GCMStore(new GcmDbContextFactory(configuration), new NullFirebaseLog());
            store.AddRegistration(new RegistrationInfo("app", 0x1f, 77, "sender", new byte[] { 1 }, new byte[] { 2 }, DateTime.UtcNow));

            client = new MCSClient(taskRunner, new GCMStatsRecorder(), store, server.Open, new NullFirebaseLog());
            client.Initialize(() => errors++, received.Add, (user, app, id, status) => { }, store.Load());
        }

        public void Dispose()
        {
            client.Dispose();
            taskRunner.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Directory.Delete(folder, true);
        }

        // The client logs in as its device, hands on the data messages it gets and acknowledges them with its next
        // packet; once the server confirms that packet, the messages are forgotten.
        [Fact]
        public void DataMessagesAreHandedOnAndAcknowledged()
        {
            client.Login(0x1f, 77);
            var login = Assert.IsType<LoginRequest>(Assert.Single(server.Sent));
            Assert.Equal("android-1f", login.DeviceId);
            Assert.Equal("77", login.AuthToken);

            server.Send(new LoginResponse { Id = "login" });
            Assert.IsType<LoginResponse>(Take().Protobuf);
            server.Send(new DataMessageStanza { Category = "drive", From = "server", PersistentId = "p1" });
            Assert.Equal("drive", Assert.IsType<DataMessageStanza>(Take().Protobuf).Category);
            Assert.Equal(new[] { "p1" }, store.Load().IncomingMessages);

            client.SendHeartbeat();
            var ping = Assert.IsType<HeartbeatPing>(server.Sent.Last());
            Assert.Equal(2, ping.LastStreamIdReceived);

            server.Send(new HeartbeatAck { LastStreamIdReceived = 2 });
            Assert.Empty(store.Load().IncomingMessages);
            Assert.Equal(0, errors);
        }

        // A refused login resets the connection and reports the error.
        [Fact]
        public void RefusedLoginResetsTheConnection()
        {
            client.Login(0x1f, 77);
            server.Send(new LoginResponse { Id = "login", Error = new ErrorInfo { Code = 401, Message = "bad token" } });

            Assert.Equal(1, errors);
            Assert.Equal(ConnectionResetReason.LOGIN_FAILURE, Assert.Single(server.Resets));
            Assert.Empty(received);
        }

        private MCSMessage Take()
        {
            Assert.True(received.TryTake(out MCSMessage message, 5000));
            return message;
        }

        private sealed class ServerSide : IConnection
        {
            private LoginRequestBuilder loginRequestBuilder;

            public event EventHandler<ProtoMessageEventArgs> MessageReceived;

            public List<IMessage> Sent { get; } = new List<IMessage>();

            public List<ConnectionResetReason> Resets { get; } = new List<ConnectionResetReason>();

            public IConnection Open(LoginRequestBuilder builder, ProtoSentCallback sent)
            {
                loginRequestBuilder = builder;
                return this;
            }

            public void Send(IMessage message) => MessageReceived?.Invoke(this, new ProtoMessageEventArgs(message));

            public void Connect() => Sent.Add(loginRequestBuilder());

            public void SendMessage(IMessage message) => Sent.Add(message);

            public void SignalConnectionReset(ConnectionResetReason reason) => Resets.Add(reason);

            public bool IsEndpointReachable() => true;

            public void Dispose()
            {
            }
        }

        private sealed class NullFirebaseLog : IFirebaseLog
        {
            public void Error(string logText) { }

            public void Info(string logText) { }

            public void Warn(string logText) { }
        }
    }
}
