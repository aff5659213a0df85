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

        IPostData PostData { get; }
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
        void Continue();

        void Cancel();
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

    /// <summary>
    /// Serves a response from a stream: a handler sets the status, type, headers and stream in
    /// ProcessRequestAsync, and the browser reads the headers and then the stream.
    /// </summary>
    public class ResourceHandler : IResourceHandler
    {
        public const string DefaultMimeType = "text/html";

        public ResourceHandler(string mimeType = DefaultMimeType, Stream stream = null, bool autoDisposeStream = false, string charset = null)
        {
            MimeType = mimeType;
            Stream = stream;
            AutoDisposeStream = autoDisposeStream;
            Charset = charset;
            StatusCode = 200;
            StatusText = "OK";
            Headers = new NameValueCollection();
        }

        public string MimeType { get; set; }

        public Stream Stream { get; set; }

        public int StatusCode { get; set; }

        public string StatusText { get; set; }

        public string Charset { get; set; }

        public bool AutoDisposeStream { get; set; }

        public NameValueCollection Headers { get; private set; }

        /// <summary>
        /// The text's bytes in the encoding, led by its preamble (byte order mark) when asked.
        /// </summary>
        public static byte[] GetByteArray(string text, System.Text.Encoding encoding, bool includePreamble = true)
        {
            var body = encoding.GetBytes(text ?? string.Empty);
            var preamble = includePreamble ? encoding.GetPreamble() : new byte[0];
            var result = new byte[preamble.Length + body.Length];
            Buffer.BlockCopy(preamble, 0, result, 0, preamble.Length);
            Buffer.BlockCopy(body, 0, result, preamble.Length, body.Length);
            return result;
        }

        public virtual CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
        {
            return CefReturnValue.Continue;
        }

        bool IResourceHandler.ProcessRequest(IRequest request, ICallback callback)
        {
            var result = ProcessRequestAsync(request, callback);
            if (result == CefReturnValue.Continue)
            {
                callback?.Continue();
            }

            return result != CefReturnValue.Cancel;
        }

        public virtual void GetResponseHeaders(IResponse response, out long responseLength, out string redirectUrl)
        {
            response.MimeType = string.IsNullOrEmpty(Charset) ? MimeType : MimeType + "; charset=" + Charset;
            response.StatusCode = StatusCode;
            response.StatusText = StatusText;
            response.ResponseHeaders = Headers;
            responseLength = Stream != null && Stream.CanSeek ? Stream.Length - Stream.Position : -1;
            redirectUrl = null;
        }

        public virtual bool ReadResponse(Stream dataOut, out int bytesRead, ICallback callback)
        {
            bytesRead = 0;
            if (Stream == null)
            {
                return false;
            }

            var buffer = new byte[dataOut.CanSeek ? Math.Max(1, dataOut.Length) : 65536];
            bytesRead = Stream.Read(buffer, 0, buffer.Length);
            dataOut.Write(buffer, 0, bytesRead);
            return bytesRead > 0;
        }

        public virtual bool CanGetCookie(Cookie cookie) => true;

        public virtual bool CanSetCookie(Cookie cookie) => true;

        public virtual void Cancel()
        {
        }

        public virtual void Dispose()
        {
            if (AutoDisposeStream)
            {
                Stream?.Dispose();
                Stream = null;
            }
        }
    }

    /// <summary>
    /// The browser's cache and scheme registrations: each scheme and domain maps to the factory
    /// that makes the handler of its requests.
    /// </summary>
    public interface IRequestContext : IDisposable
    {
        bool RegisterSchemeHandlerFactory(string schemeName, string domainName, ISchemeHandlerFactory factory);

        bool ClearSchemeHandlerFactories();

        bool SetPreference(string name, object value, out string error);
    }

    public class RequestContext : IRequestContext
    {
        private readonly System.Collections.Generic.Dictionary<string, ISchemeHandlerFactory> factories =
            new System.Collections.Generic.Dictionary<string, ISchemeHandlerFactory>(StringComparer.OrdinalIgnoreCase);

        public bool RegisterSchemeHandlerFactory(string schemeName, string domainName, ISchemeHandlerFactory factory)
        {
            factories[schemeName + "://" + domainName] = factory;
            return true;
        }

        public bool ClearSchemeHandlerFactories()
        {
            factories.Clear();
            return true;
        }

        private readonly System.Collections.Generic.Dictionary<string, object> preferences =
            new System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Sets a browser preference (a dotted name); an empty name is refused.
        /// </summary>
        public bool SetPreference(string name, object value, out string error)
        {
            if (string.IsNullOrEmpty(name))
            {
                error = "A preference needs a name.";
                return false;
            }

            preferences[name] = value;
            error = null;
            return true;
        }

        public void Dispose()
        {
            factories.Clear();
        }
    }
}
