using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Ipc
{
    /// <summary>
    /// Client end of a service of type T on a named pipe of this machine. A derived client
    /// implements T by passing each call, as a lambda on the service, to InvokeAsync; the call's
    /// method name and arguments cross the pipe and the server's result comes back.
    /// </summary>
    public abstract class PipeClientBase<T> : IDisposable where T : class
    {
        /// <summary>
        /// How long one connect attempt waits for the server's pipe.
        /// </summary>
        private const int ConnectTimeoutMilliseconds = 500;

        private readonly string pipeName;
        private readonly IMessageSerializer messageSerializer;

        /// <summary>
        /// One call at a time, so that each reply read is the reply to the request just written.
        /// </summary>
        private readonly SemaphoreSlim callLock = new SemaphoreSlim(1);

        private NamedPipeClientStream pipe;

        protected PipeClientBase(string pipeName, IMessageSerializer messageSerializer)
        {
            this.pipeName = pipeName;
            this.messageSerializer = messageSerializer;
        }

        public PipeState PipeState { get; private set; } = PipeState.Disconnected;

        public async Task ConnectAsync(CancellationToken cancellationToken)
        {
            var client = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                await client.ConnectAsync(ConnectTimeoutMilliseconds, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is TimeoutException || ex is IOException)
            {
                client.Dispose();
                throw new IpcException($"Could not connect to the pipe {pipeName}.", ex);
            }

            pipe?.Dispose();
            pipe = client;
            PipeState = PipeState.Connected;
        }

        protected async Task InvokeAsync(Expression<Func<T, Task>> call)
        {
            await CallAsync((MethodCallExpression)call.Body, null).ConfigureAwait(false);
        }

        protected async Task<TResult> InvokeAsync<TResult>(Expression<Func<T, Task<TResult>>> call)
        {
            return (TResult)await CallAsync((MethodCallExpression)call.Body, typeof(TResult)).ConfigureAwait(false);
        }

        private async Task<object> CallAsync(MethodCallExpression call, Type resultType)
        {
            if (PipeState != PipeState.Connected)
            {
                throw new IpcException($"The pipe {pipeName} is not connected.");
            }

            byte[] reply;
            await callLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await PipeFrames.WriteAsync(pipe, CreateRequest(call), CancellationToken.None).ConfigureAwait(false);
                reply = await PipeFrames.ReadAsync(pipe, CancellationToken.None).ConfigureAwait(false)
                        ?? throw new IOException($"The pipe {pipeName} was closed by the server.");
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                PipeState = PipeState.Disconnected;
                throw new IpcException($"The call {call.Method.Name} over the pipe {pipeName} failed.", ex);
            }
            finally
            {
                callLock.Release();
            }

            using (var reader = new BinaryReader(new MemoryStream(reply), Encoding.UTF8))
            {
                if (!reader.ReadBoolean())
                {
                    throw new IpcException($"{call.Method.Name} failed on the server: {reader.ReadString()}");
                }

                var result = PipeFrames.ReadValue(reader);
                return resultType == null || result == null ? null : messageSerializer.Deserialize(resultType, result);
            }
        }

        private byte[] CreateRequest(MethodCallExpression call)
        {
            using (var body = new MemoryStream())
            using (var writer = new BinaryWriter(body, Encoding.UTF8))
            {
                writer.Write(call.Method.Name);
                writer.Write(call.Arguments.Count);
                foreach (var argument in call.Arguments.Select(Evaluate))
                {
                    PipeFrames.WriteValue(writer, argument == null ? null : messageSerializer.Serialize(argument));
                }

                writer.Flush();
                return body.ToArray();
            }
        }

        private static object Evaluate(Expression argument)
        {
            return Expression.Lambda<Func<object>>(Expression.Convert(argument, typeof(object))).Compile()();
        }

        public void Dispose()
        {
            PipeState = PipeState.Disconnected;
            pipe?.Dispose();
        }
    }
}
