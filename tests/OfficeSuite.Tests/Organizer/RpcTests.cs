using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Rpc.CommandService;
using OfficeSuite.Organizer.Rpc.GenericSignaling;
using OfficeSuite.Organizer.Rpc.Indexing;
using QuareFen.Ipc;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    public class RpcTests
    {
        internal sealed class PipeNames : IUserPipeNameProvider
        {
            private readonly string suffix = Guid.NewGuid().ToString("N");

            public string GetUserPipeName(string name) => new UserPipeNameProvider().GetUserPipeName(name) + suffix;
        }

        private sealed class Logger : ILogger
        {
            public void Log(LogType logtype, string message, params object[] details) { }
            public void Log(LogType logtype, string message) { }
            public void Log(string message) { }
            public void LogException(Exception ex) { }
        }

        private sealed class Commands : ICommandService
        {
            public readonly TaskCompletionSource<CommandMessage> Received = new TaskCompletionSource<CommandMessage>();

            public Task SendCommandAsync(CommandMessage commandMessage)
            {
                Received.SetResult(commandMessage);
                return Task.CompletedTask;
            }
        }

        private sealed class Indexer : IIndexingService
        {
            public Task<IndexingResponse> ProcessRequestAsync(IndexingRequest input)
            {
                if (input.Payload.Length == 0)
                {
                    throw new ArgumentException("nothing to index");
                }

                return Task.FromResult(new IndexingResponse { Result = input.Payload.ToUpperInvariant() });
            }
        }

        internal sealed class IndexingClient : PipeClientBase<IIndexingService>
        {
            public IndexingClient(IUserPipeNameProvider names)
                : base(names.GetUserPipeName(IndexingServiceServer.Uri), IndexingServiceServer.CreateMessageSerializer())
            {
            }

            public Task<IndexingResponse> ProcessRequestAsync(IndexingRequest input) => InvokeAsync(service => service.ProcessRequestAsync(input));
        }

        private sealed class Signals : ISignalingService
        {
            public readonly TaskCompletionSource<bool> Received = new TaskCompletionSource<bool>();

            public Task SendSignalAsync()
            {
                Received.SetResult(true);
                return Task.CompletedTask;
            }
        }

        [Fact]
        public async Task SecondStartHandsItsArgumentsToTheRunningInstance()
        {
            var names = new PipeNames();
            var commands = new Commands();
            using (var server = new CommandServiceServer(() => commands, new Logger(), names))
            using (var client = new CommandServiceClient(names))
            {
                _ = server.RunAsync();
                await client.ConnectAsync(default);
                var command = new CommandMessage();
                command.Items.Add("/compose");
                command.Items.Add("mailto:someone@example.org");
                await client.SendCommandAsync(command);

                var received = await commands.Received.Task;
                Assert.Equal(new[] { "/compose", "mailto:someone@example.org" }, received.Items.ToArray());
            }
        }

        [Fact]
        public async Task IndexingRequestGetsTheServersReply()
        {
            var names = new PipeNames();
            using (var server = new IndexingServiceServer(() => new Indexer(), new Logger(), names))
            using (var client = new IndexingClient(names))
            {
                _ = server.RunAsync();
                await client.ConnectAsync(default);

                Assert.Equal("SOME WORDS", (await client.ProcessRequestAsync(new IndexingRequest { Payload = "some words" })).Result);
                Assert.Equal("MORE", (await client.ProcessRequestAsync(new IndexingRequest { Payload = "more" })).Result);
            }
        }

        [Fact]
        public async Task SignalReachesTheServerOfTheSameName()
        {
            var names = new PipeNames();
            var signals = new Signals();
            using (var server = new SignalingServiceServer("OSM_Test", () => signals, new Logger(), names))
            using (var client = new SignalingServiceClient("OSM_Test", names))
            {
                _ = server.RunAsync();
                await client.ConnectAsync(default);
                await client.SendSignalAsync();

                Assert.True(await signals.Received.Task);
            }
        }

        [Fact]
        public async Task ServiceErrorComesBackAsIpcExceptionAndTheConnectionStays()
        {
            var names = new PipeNames();
            using (var server = new IndexingServiceServer(() => new Indexer(), new Logger(), names))
            using (var client = new IndexingClient(names))
            {
                _ = server.RunAsync();
                await client.ConnectAsync(default);

                var error = await Assert.ThrowsAsync<IpcException>(() => client.ProcessRequestAsync(new IndexingRequest { Payload = "" }));
                Assert.Contains("nothing to index", error.Message);
                Assert.Equal(PipeState.Connected, client.PipeState);
                Assert.Equal("OK", (await client.ProcessRequestAsync(new IndexingRequest { Payload = "ok" })).Result);
            }
        }

        [Fact]
        public async Task ConnectWithoutServerFailsWithIpcException()
        {
            using (var client = new CommandServiceClient(new PipeNames()))
            {
                await Assert.ThrowsAsync<IpcException>(() => client.ConnectAsync(default));
                Assert.Equal(PipeState.Disconnected, client.PipeState);
                await Assert.ThrowsAsync<IpcException>(() => client.SendCommandAsync(new CommandMessage()));
            }
        }

        [Fact]
        public async Task CallAfterTheServerStoppedFailsWithTheIOExceptionInside()
        {
            var names = new PipeNames();
            var server = new IndexingServiceServer(() => new Indexer(), new Logger(), names);
            using (var client = new IndexingClient(names))
            {
                _ = server.RunAsync();
                await client.ConnectAsync(default);
                server.Dispose();
                await Task.Delay(200);

                var error = await Assert.ThrowsAsync<IpcException>(() => client.ProcessRequestAsync(new IndexingRequest { Payload = "late" }));
                Assert.IsAssignableFrom<System.IO.IOException>(error.InnerException);
                Assert.Equal(PipeState.Disconnected, client.PipeState);
            }
        }

        [Fact]
        public void MessageTypeWithoutSerializerCannotBeSent()
        {
            var serializer = CommandServiceServer.CreateMessageSerializer();

            var bytes = serializer.Serialize(new CommandMessage { Items = { "a" } });
            Assert.Equal("a", ((CommandMessage)serializer.Deserialize(typeof(CommandMessage), bytes)).Items.Single());
            Assert.Throws<ArgumentException>(() => serializer.Serialize(new IndexingRequest()));
        }
    }
}
