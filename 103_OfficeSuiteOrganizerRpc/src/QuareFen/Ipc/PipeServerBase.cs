using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;

namespace QuareFen.Ipc
{
    /// <summary>
    /// Server end of a service of type T on a named pipe of this machine. Each client that
    /// connects gets its own implementation from the factory, and its calls are run on it one
    /// after another.
    /// </summary>
    public abstract class PipeServerBase<T> : IDisposable where T : class
    {
        private readonly string pipeName;
        private readonly Func<T> serverImplFactory;
        private readonly IMessageSerializer messageSerializer;
        private readonly ILogger logger;
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

        protected PipeServerBase(string pipeName, Func<T> serverImplFactory, IMessageSerializer messageSerializer, ILogger logger)
        {
            this.pipeName = pipeName;
            this.serverImplFactory = serverImplFactory;
            this.messageSerializer = messageSerializer;
            this.logger = logger;
        }

        /// <summary>
        /// Accepts clients until the server is disposed.
        /// </summary>
        public async Task RunAsync()
        {
            while (!cancellation.IsCancellationRequested)
            {
                var pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                try
                {
                    await pipe.WaitForConnectionAsync(cancellation.Token).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is ObjectDisposedException)
                {
                    pipe.Dispose();
                    break;
                }

                _ = ServeAsync(pipe);
            }
        }

        private async Task ServeAsync(NamedPipeServerStream pipe)
        {
            using (pipe)
            {
                try
                {
                    var service = serverImplFactory();
                    byte[] request;
                    while ((request = await PipeFrames.ReadAsync(pipe, cancellation.Token).ConfigureAwait(false)) != null)
                    {
                        var reply = await DispatchAsync(service, request).ConfigureAwait(false);
                        await PipeFrames.WriteAsync(pipe, reply, cancellation.Token).ConfigureAwait(false);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is OperationCanceledException || ex is ObjectDisposedException)
                {
                    logger.Log(LogType.Debug, $"The client of the pipe {pipeName} is gone: {ex.Message}");
                }
            }
        }

        private async Task<byte[]> DispatchAsync(T service, byte[] request)
        {
            using (var body = new MemoryStream())
            using (var writer = new BinaryWriter(body, Encoding.UTF8))
            {
                try
                {
                    var result = await InvokeAsync(service, request).ConfigureAwait(false);
                    writer.Write(true);
                    PipeFrames.WriteValue(writer, result == null ? null : messageSerializer.Serialize(result));
                }
                catch (Exception ex)
                {
                    var error = (ex as TargetInvocationException)?.InnerException ?? ex;
                    logger.LogException(error);
                    writer.Write(false);
                    writer.Write(error.Message);
                }

                writer.Flush();
                return body.ToArray();
            }
        }

        private async Task<object> InvokeAsync(T service, byte[] request)
        {
            using (var reader = new BinaryReader(new MemoryStream(request), Encoding.UTF8))
            {
                var methodName = reader.ReadString();
                var method = typeof(T).GetMethod(methodName)
                             ?? throw new MissingMethodException(typeof(T).FullName, methodName);
                var parameters = method.GetParameters();
                var arguments = new object[reader.ReadInt32()];
                if (arguments.Length != parameters.Length)
                {
                    throw new TargetParameterCountException($"{methodName} takes {parameters.Length} arguments, not {arguments.Length}.");
                }

                for (var i = 0; i < arguments.Length; i++)
                {
                    var argument = PipeFrames.ReadValue(reader);
                    arguments[i] = argument == null ? null : messageSerializer.Deserialize(parameters[i].ParameterType, argument);
                }

                var task = (Task)method.Invoke(service, arguments);
                await task.ConfigureAwait(false);
                return method.ReturnType.IsGenericType ? method.ReturnType.GetProperty(nameof(Task<object>.Result)).GetValue(task) : null;
            }
        }

        public void Dispose()
        {
            cancellation.Cancel();
        }
    }
}
