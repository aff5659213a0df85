using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using CefSharp;
using OfficeSuite.Cef;
using Xunit;

namespace OfficeSuite.Tests.Cef
{
    public class ResourceHandlerBaseTests
    {
        private sealed class PageHandler : ResourceHandlerBase
        {
            public PageHandler(string html, bool includePreamble)
            {
                ContentStream = new MemoryStream(GetByteArray(html, Encoding.UTF8, includePreamble));
            }

            public override bool ProcessRequest(IRequest request, ICallback callback) => true;
        }

        private sealed class Response : IResponse
        {
            public string MimeType { get; set; }
            public int StatusCode { get; set; }
            public string StatusText { get; set; }
            public NameValueCollection ResponseHeaders { get; set; }
        }

        private sealed class Callback : ICallback
        {
            public bool Disposed { get; private set; }

            public void Dispose() => Disposed = true;

            public void Continue() { }

            public void Cancel() { }
        }

        [Fact]
        public void PageIsServedUncachedInChunksOfTheBrowsersSize()
        {
            const string html = "<p>Hello, world</p>";
            var expected = new byte[] { 0xEF, 0xBB, 0xBF }.Concat(Encoding.UTF8.GetBytes(html)).ToArray();
            using (var handler = new PageHandler(html, true))
            {
                var response = new Response();
                handler.GetResponseHeaders(response, out var length, out var redirectUrl);

                Assert.Equal(expected.Length, length);
                Assert.Null(redirectUrl);
                Assert.Equal(("text/html", 200), (response.MimeType, response.StatusCode));
                Assert.Equal("no-cache", response.ResponseHeaders["PRAGMA"]);

                var served = new MemoryStream();
                int bytesRead;
                do
                {
                    var chunk = new MemoryStream(new byte[8]);
                    var callback = new Callback();
                    var more = handler.ReadResponse(chunk, out bytesRead, callback);
                    Assert.Equal(bytesRead > 0, more);
                    Assert.True(callback.Disposed);
                    served.Write(chunk.ToArray(), 0, bytesRead);
                    Assert.InRange(bytesRead, 0, 8);
                }
                while (bytesRead > 0);

                Assert.Equal(expected, served.ToArray());
            }
        }

        [Fact]
        public void ContentWithoutPreambleIsTheEncodedTextAlone()
        {
            using (var handler = new PageHandler("plain", false))
            {
                handler.GetResponseHeaders(new Response(), out var length, out _);

                Assert.Equal(5, length);
            }
        }
    }
}
