/*
 * Sends one typed HTTP request through a single process-wide HttpClient and turns the response
 * into a TResponse with a handler chosen by response type. ExecuteAsync builds a request message,
 * applies the subclass headers, then the authentication header, then the request's own Configure
 * step, and sends it. Responses with status 400 or above are logged and mapped to exceptions, and
 * all others go to the handler. Caller cancellation, client timeouts and transport failures are
 * turned into cancellation or connection exceptions.
 */
namespace OfficeSuite.Protocols.Http
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    using OfficeSuite.DependencyInjection;
    using OfficeSuite.Framework;
    using OfficeSuite.Protocols.Http.Contracts;
    using OfficeSuite.Protocols.Http.Exceptions;

    /// <summary>
    /// The default implementation of <see cref="IHttpRequestExecutor"/>.
    /// </summary>
    public class HttpRequestExecutor
        : IHttpRequestExecutor
    {
        private readonly IAuthenticationProvider authenticationProvider;
        private readonly ILogger logger;
        private readonly IHttpHandlerResponseMapContainer httpHandlerResponseMapContainer;
        private readonly OfficeSuite.DependencyInjection.IServiceProvider serviceProvider;

        /// <summary>
        /// Shared by every instance, so the defaults set in the static constructor apply to every
        /// request sent here.
        /// </summary>
        internal static readonly HttpClient httpClient;

        static HttpRequestExecutor()
        {
            httpClient = new HttpClient(
                new HttpClientHandler
                {
                    // our servers accept gzip and deflate
                    AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip,
                });
            // Bodies are sent at once instead of waiting for a 100-continue reply, and each
            // request asks the server to close the connection afterwards rather than keep it open
            // for reuse.
            httpClient.DefaultRequestHeaders.ExpectContinue = false;
            httpClient.DefaultRequestHeaders.ConnectionClose = true;
        }

        /// <summary>
        /// Any headers to be sent with the HTTP request.
        /// </summary>
        protected internal virtual IEnumerable<Tuple<string, string>> Headers { get; } = new List<Tuple<string, string>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpRequestExecutor"/> class.
        /// </summary>
        public HttpRequestExecutor(
            OfficeSuite.DependencyInjection.IServiceProvider serviceProvider,
            IHttpHandlerResponseMapContainer httpHandlerResponseMapContainer,
            IAuthenticationProvider authenticationProvider,
            ILogger logger)
        {
            this.serviceProvider = serviceProvider;
            this.authenticationProvider = authenticationProvider;
            this.logger = logger;
            this.httpHandlerResponseMapContainer = httpHandlerResponseMapContainer;
        }

        /// <inheritdoc/>
        public async Task<TResponse> ExecuteAsync<TResponse>(IHttpRequest<TResponse> request, CancellationToken cancellationToken)
        {
            // The lookup uses typeof(TResponse), not the request type, so all requests with the
            // same response type share one handler registration.
            var requestHandlerType = httpHandlerResponseMapContainer.GetHandlerForResponse(typeof(TResponse));
            if (requestHandlerType == null)
            {
                throw new InvalidOperationException($"No HTTP Request handler registration found for HTTP Request {request.GetType().Name}.");
            }

            // The resolved service is the handler whose Handle method parses the response at the
            // end of the try block.
            var requestHandler = serviceProvider.GetService(requestHandlerType) as IHttpRequestHandler<TResponse>;
            // Disposed when the method exits, whether it returns or throws.
            using var httpRequestMessage = new HttpRequestMessage();

            try
            {
                // Headers is empty by default, so nothing is added unless a subclass overrides it;
                // HttpRequestHeaders.Add throws for content headers such as Content-Type, so only
                // request headers belong here.
                foreach (var header in Headers)
                {
                    httpRequestMessage.Headers.Add(header.Item1, header.Item2);
                }

                // add headers that calculate other (request) properties
                httpRequestMessage.Headers.Authorization = this.authenticationProvider.AuthenticationHeader;

                // Runs after the default and authorization headers, so the request can set the
                // URI, method and content and can replace anything set above.
                request.Configure(httpRequestMessage);

                using var httpResponseMessage = await httpClient.SendAsync(httpRequestMessage, cancellationToken);

                // Covers every 4xx and 5xx status; for example, 500 falls to the default case and
                // becomes an HttpException with StatusCode 500, while 2xx and 3xx responses go on
                // to the handler.
                if (httpResponseMessage.StatusCode >= HttpStatusCode.BadRequest)
                {
                    this.logger.LogError($"HTTP Request failed with status code {httpResponseMessage.StatusCode}. Url: {httpRequestMessage?.RequestUri?.ToString()}");
                    switch (httpResponseMessage.StatusCode)
                    {
                        case HttpStatusCode.NotFound:
                            throw new HttpNotFoundException("Resource was not found.");
                        case HttpStatusCode.Unauthorized:
                            throw new ConnectionAuthenticationException(cancellationToken);
                        case HttpStatusCode.Forbidden:
                            throw new RequestForbiddenException(cancellationToken);
                        case HttpStatusCode.BadRequest:
                        default:
                            throw new HttpException(httpResponseMessage.StatusCode, $"Request failed with status code {httpResponseMessage.StatusCode} and reason: {httpResponseMessage.ReasonPhrase}");
                    }
                }

                // The exceptions thrown in the switch above are not HttpRequestException or
                // TaskCanceledException, so they reach the caller unchanged.
                return await requestHandler.Handle(httpResponseMessage);
            }
            catch (TaskCanceledException ex)
            when (!ex.CancellationToken.IsCancellationRequested)
            {
                // Docs: https://docs.microsoft.com/en-us/dotnet/api/system.net.http.httpclient.sendasync?view=netframework-4.7.2#system-net-http-httpclient-sendasync(system-net-http-httprequestmessage-system-threading-cancellationtoken)
                // .SendAsync throws OperationCancelledException(parent of TaskCancelledException)
                // when the caller cancels and TaskCancelledException when the client times out (default config the timeout is 100 seconds).

                // ex.CancellationToken.IsCancellationRequested will be false when the HttpClient times out.
                if (cancellationToken.IsCancellationRequested)
                {
                    // How to identify if Http client timed out versus caller.
                    this.logger.LogError($"HttpRequestExecutor.ExecuteAsync encountered a task cancelled exception for request {request}");
                    // The caller's own token was cancelled, so this surfaces as ordinary
                    // cancellation carrying that token.
                    throw new OperationCanceledException(cancellationToken);
                }
                else
                {
                    // The caller did not cancel, so the cancellation is treated as the client
                    // timing out and is reported as a lost connection.
                    this.logger.LogError($"HttpRequestExecutor.ExecuteAsync encountered a task cancelled exception for request BUT IT WAS NOT REQUESTED BY THE CALLER {request}");
                    throw new ConnectionDisconnectedException(ex, cancellationToken);
                }
            }
            catch (HttpRequestException ex)
            {
                // SendAsync raises HttpRequestException for transport failures such as refused
                // connections or name-resolution errors, and these are reported the same way as a
                // timeout.
                throw new ConnectionDisconnectedException(ex, cancellationToken);
            }
        }
    }
}
