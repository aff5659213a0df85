/*
 * Extracts words from HTML by sending it over IPC to a separate indexing worker process. A
 * one-slot semaphore runs calls one at a time and guards the shared proxy and the remembered
 * worker process id. Each call reuses a connected proxy, or builds and connects a new one with
 * retries, then waits on the request. When the pipe fails with an I/O error, the exception type
 * shows whether the worker came back under a new process id.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Rpc.Indexing;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Wpf.Services
{
    internal class HtmlWordExtractor : IHtmlWordExtractor
    {
        /// <summary>
        /// With one slot, the proxy field is never replaced while another call is using it.
        /// </summary>
        private SemaphoreSlim asyncLock = new SemaphoreSlim(1);
        private readonly string serviceProcessName;
        private readonly ILogger logger;
        private readonly Func<IIndexingServiceProxy> indexingServiceProxyFactory;
        private IIndexingServiceProxy indexingServiceProxy;
        private const int maxRetriesOnFailure = 10;
        private int lastProcessId;

        public HtmlWordExtractor(string serviceProcessName, ILogger logger, Func<IIndexingServiceProxy> indexingServiceProxyFactory)
        {
            this.serviceProcessName = serviceProcessName;
            this.logger = logger;
            this.indexingServiceProxyFactory = indexingServiceProxyFactory;
        }

        private int GetWorkerProcessId()
        {
            var name = System.IO.Path.GetFileNameWithoutExtension(serviceProcessName);
            var processes = System.Diagnostics.Process.GetProcessesByName(name);

            // 0 means no process with that name is running.
            return processes.FirstOrDefault()?.Id ?? 0;
        }

        public async Task<string> ExtractWords(string html, CancellationToken cancellationToken)
        {
            await asyncLock.WaitAsync();
            try
            {
                var result = string.Empty;

                // Zero means no worker id is known yet. The id is looked up again on each call
                // until a worker is found.
                if (lastProcessId == 0)
                {
                    lastProcessId = GetWorkerProcessId();
                }

                if (indexingServiceProxy == null || !indexingServiceProxy.IsConnected)
                {
                    // The disconnected proxy is disposed before it is replaced, so at most one
                    // proxy is held.
                    indexingServiceProxy?.Dispose();

                    indexingServiceProxy = indexingServiceProxyFactory();

                    try
                    {
                        RetryOperation(() =>
                        {
                            indexingServiceProxy.ConnectAsync().GetAwaiter().GetResult();
                        }, maxRetriesOnFailure);
                    }
                    catch (Exception)
                    {
                        // If every retry fails, the proxy is dropped so the next call starts from
                        // scratch.
                        indexingServiceProxy.Dispose();
                        indexingServiceProxy = null;
                        throw;
                    }
                }

                try
                {
                    result = indexingServiceProxy.ProcessRequestAsync(html).GetAwaiter().GetResult();
                }
                catch (QuareFen.Ipc.IpcException ex) when (ex.InnerException is System.IO.IOException)
                {
                    indexingServiceProxy.Dispose();
                    indexingServiceProxy = null;
                    // Waits 1000 to 1900 ms, because Next(10, 20) yields 10 to 19, multiplied by
                    // 100. A cancellation during this wait throws instead.
                    await Task.Delay(new Random().Next(maxRetriesOnFailure, 20) * 100, cancellationToken);
                    // The value stays -1 if the lookup throws, which leads to
                    // InvalidOperationException below.
                    var newPid = -1;
                    try
                    {
                        newPid = GetWorkerProcessId();
                    }
                    catch (Exception)
                    {
                        // ignored.
                    }

                    // A different id means the worker was restarted. The new id is stored and
                    // ArgumentException is raised; the same id or an unknown id raises
                    // InvalidOperationException.
                    if (newPid > -1 && newPid != lastProcessId)
                    {
                        lastProcessId = newPid;
                        throw new ArgumentException();
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
                catch
                {
                    // Any other failure becomes InvalidOperationException. Exceptions thrown
                    // inside the handler above do not reach this block.
                    throw new InvalidOperationException();
                }

                return result;
            }
            finally
            {
                asyncLock.Release();
            }
        }

        private void RetryOperation(System.Action func, int maxNumberOfRetries)
        {
            int retries = 0;
            while (true)
            {
                try
                {
                    // The counter rises before each attempt, so with 10 allowed the action runs at
                    // most 10 times. A failure is followed by a 100 ms sleep, up to about 0.9 s in
                    // all.
                    retries++;
                    func();
                }
                catch
                {
                    if (retries >= maxNumberOfRetries)
                    {
                        throw;
                    }
                    System.Threading.Thread.Sleep(100);
                    continue;
                }
                break;
            }
        }
    }

    internal class IndexingServiceProxyImpl : IndexingServiceClient, IIndexingServiceProxy
    {
        public IndexingServiceProxyImpl(QuareFen.Ipc.IUserPipeNameProvider userPipeNameProvider)
            : base(userPipeNameProvider)
        {
        }

        public bool IsConnected => PipeState == QuareFen.Ipc.PipeState.Connected;

        public async Task<string> ProcessRequestAsync(string input)
        {
            // Wraps the HTML in the request Payload and returns the response Result text.
            var response = await ProcessRequestAsync(new IndexingRequest { Payload = input }).ConfigureAwait(false);
            return response.Result;
        }

        Task IIndexingServiceProxy.ConnectAsync(CancellationToken cancellationToken)
        {
            return base.ConnectAsync(cancellationToken);
        }
    }
}
