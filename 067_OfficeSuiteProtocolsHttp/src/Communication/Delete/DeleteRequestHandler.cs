/*
 * Maps any response to a BlankResponse holding only its status code; the body is never read and
 * the returned task is already complete.
 */
using System.Net.Http;
using OfficeSuite.Protocols.Http.Contracts;
using System.Threading.Tasks;

namespace OfficeSuite.Protocols.Http.Communication.Delete;

internal class DeleteRequestHandler : IHttpRequestHandler<BlankResponse>
{
    public Task<BlankResponse?> Handle(HttpResponseMessage response) =>
        Task.FromResult(new BlankResponse { StatusCode = response.StatusCode })!;
}
