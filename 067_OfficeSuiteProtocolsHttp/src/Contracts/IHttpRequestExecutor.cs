/*
 * Runs a typed request asynchronously, yielding a possibly null result; cancellation is supported.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Protocols.Http.Contracts;

public interface IHttpRequestExecutor
{
    Task<TResult?> ExecuteAsync<TResult>(IHttpRequest<TResult> request, CancellationToken cancellationToken);
}
