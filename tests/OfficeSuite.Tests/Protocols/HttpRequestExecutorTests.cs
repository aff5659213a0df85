using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Protocols.Http;
using OfficeSuite.Protocols.Http.Communication.Delete;
using OfficeSuite.Protocols.Http.Exceptions;
using OfficeSuite.Tests.Helpers;
using Xunit;

namespace OfficeSuite.Tests.Protocols
{
    public class HttpRequestExecutorTests
    {
        /// <summary>
        /// Makes each handler the executor asks for, as the program's container does.
        /// </summary>
        private sealed class HandlerProvider : OfficeSuite.DependencyInjection.IServiceProvider
        {
            public object GetService(Type serviceType) => Activator.CreateInstance(serviceType);
            public object GetService(Type serviceType, string key, params IObjectOverride[] objectOverrides) => GetService(serviceType);
            public IEnumerable<T> GetAllServices<T>(params IObjectOverride[] objectOverrides) => Enumerable.Empty<T>();
            public void Teardown() { }
        }

        private static HttpRequestExecutor Executor(bool withDelete = true)
        {
            var map = new HttpHandlerResponseMapContainer();
            if (withDelete)
            {
                map.Register<DeleteHttpRequest, DeleteRequestHandler, BlankResponse>();
            }

            return new HttpRequestExecutor(new HandlerProvider(), map, new BasicAuthenticationProvider("user", "secret"), new TestLogger());
        }

        [Fact]
        public async Task Delete_IsSentToTheAddressAndAnsweredWithItsStatus()
        {
            using var server = new LocalHttpServer(_ => (204, ""));

            BlankResponse response = await Executor().ExecuteAsync(new DeleteHttpRequest(new Uri(server.Url + "items/7")), CancellationToken.None);

            Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
            Assert.Equal("DELETE /items/7 ", server.Requests.Single());
        }

        [Fact]
        public async Task FailedStatuses_BecomeTheirExceptions()
        {
            using var server = new LocalHttpServer(request => (int.Parse(request.Split('/')[1].Trim()), ""));
            Task Delete(int status) => Executor().ExecuteAsync(new DeleteHttpRequest(new Uri(server.Url + status)), CancellationToken.None);

            await Assert.ThrowsAsync<HttpNotFoundException>(() => Delete(404));
            await Assert.ThrowsAsync<ConnectionAuthenticationException>(() => Delete(401));
            await Assert.ThrowsAsync<RequestForbiddenException>(() => Delete(403));
            Assert.Equal(500, (await Assert.ThrowsAsync<HttpException>(() => Delete(500))).StatusCode);
        }

        [Fact]
        public async Task UnreachableServer_IsADisconnection()
        {
            using var server = new LocalHttpServer(_ => (200, ""));
            var address = new Uri(server.Url);
            server.Dispose();

            await Assert.ThrowsAsync<ConnectionDisconnectedException>(() => Executor().ExecuteAsync(new DeleteHttpRequest(address), CancellationToken.None));
        }

        [Fact]
        public async Task ResponseWithoutHandler_IsRefusedBeforeSending()
        {
            await Assert.ThrowsAsync<InvalidOperationException>(() => Executor(withDelete: false).ExecuteAsync(new DeleteHttpRequest(new Uri("http://127.0.0.1:1/")), CancellationToken.None));
        }

        [Fact]
        public void UrlDecode_UndoesRepeatedEncoding()
        {
            Assert.Equal("a b/c", "a%2520b%252Fc".UrlDecode());
        }
    }
}
