// Stand-in for CefSharp (the Chromium host is not served here): the resource handler contract that
// the suite implements, with only the members it calls.
using System;
using System.Collections.Specialized;
using System.IO;

namespace CefSharp
{
    /// <summary>
    /// Serves one request of the browser: the headers first, then the body chunk by chunk.
    /// </summary>
    public interface IResourceHandler : IDisposable
    {
        bool ProcessRequest(IRequest request, ICallback callback);

        void GetResponseHeaders(IResponse response, out long responseLength, out string redirectUrl);

        bool ReadResponse(Stream dataOut, out int bytesRead, ICallback callback);

        bool CanGetCookie(Cookie cookie);

        bool CanSetCookie(Cookie cookie);

        void Cancel();
    }

    /// <summary>
    /// The request that the browser hands to a resource handler.
    /// </summary>
    public interface IRequest
    {
        string Url { get; }

        ResourceType ResourceType { get; }
    }

    /// <summary>
    /// What a request loads; the suite tells images apart from the rest.
    /// </summary>
    public enum ResourceType
    {
        MainFrame,
        SubFrame,
        Stylesheet,
        Script,
        Image,
    }

    /// <summary>
    /// Lets a handler tell the browser to go on once data is ready.
    /// </summary>
    public interface ICallback : IDisposable
    {
    }

    /// <summary>
    /// The response whose headers a resource handler fills in.
    /// </summary>
    public interface IResponse
    {
        string MimeType { get; set; }

        int StatusCode { get; set; }

        string StatusText { get; set; }

        NameValueCollection ResponseHeaders { get; set; }
    }

    /// <summary>
    /// A cookie the browser asks a handler about.
    /// </summary>
    public class Cookie
    {
    }
}
