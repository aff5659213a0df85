/*
 * Base for CefSharp resource handlers that serve a response from a stream held in ContentStream. A
 * subclass fills that stream in ProcessRequest; GetResponseHeaders then reports its length with an
 * HTML type and no-cache headers. CEF calls ReadResponse repeatedly to copy the stream out in
 * chunks, and Dispose releases the stream.
 */
using CefSharp;
using System;
using System.Buffers;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace OfficeSuite.Cef
{
    public abstract class ResourceHandlerBase : IResourceHandler
    {
        private int pos;

        /// <summary>
        /// Subclasses prepare the response here; the ContentStream they set is what
        /// GetResponseHeaders measures and ReadResponse copies.
        /// </summary>
        public abstract bool ProcessRequest(IRequest request, ICallback callback);

        protected Stream ContentStream { get; set; }

        public virtual void Cancel()
        {
        }

        public virtual bool CanGetCookie(Cookie cookie)
        {
            return false;
        }

        public virtual bool CanSetCookie(Cookie cookie)
        {
            return false;
        }

        public virtual void Dispose()
        {
            ContentStream?.Dispose();
        }

        public virtual void GetResponseHeaders(IResponse response, out long responseLength, out string redirectUrl)
        {
            response.MimeType = "text/html";
            response.StatusCode = (int)System.Net.HttpStatusCode.OK;
            response.StatusText = System.Net.HttpStatusCode.OK.ToString();

            // Header names compare case-insensitively; the three entries together tell the browser
            // not to cache the response.
            response.ResponseHeaders = new NameValueCollection(StringComparer.InvariantCultureIgnoreCase) {
                { "Cache-Control", "no-cache, no-store, must-revalidate" },
                { "Pragma", "no-cache" },
                { "Expires", "0" }
            };
            // The whole stream length is reported, so it should be positioned at its start; with
            // no stream the length is 0.
            responseLength = ContentStream?.Length ?? 0L;
            redirectUrl = null;
        }

        /// <summary>
        /// Each call copies at most dataOut.Length bytes from the stream's current position, and
        /// returns false once Read yields 0, which ends the response.
        /// </summary>
        public virtual bool ReadResponse(Stream dataOut, out int bytesRead, ICallback callback)
        {
            using (callback)
            {
                var bytesToRead = (int)dataOut.Length;
                bytesRead = 0;

                var arrayPool = ArrayPool<byte>.Shared;
                // Rent may hand back a larger array, so only the first bytesToRead bytes are used.
                var buffer = arrayPool.Rent(bytesToRead);
                try
                {
                    bytesRead = ContentStream.Read(buffer, 0, bytesToRead);
                    dataOut.Write(buffer, 0, bytesRead);
                    pos += bytesRead;
                }
                finally
                {
                    arrayPool.Return(buffer);
                }
                return bytesRead > 0;
            }
        }

        /// <summary>
        /// With UTF-8's three-byte preamble, "hi" yields 5 bytes; without the preamble it yields 2.
        /// </summary>
        protected byte[] GetByteArray(string text, Encoding encoding, bool includePreamble = true)
        {
            byte[] byteArray = null;
            if (includePreamble)
            {
                var preamble = encoding.GetPreamble();
                var body = encoding.GetBytes(text);
                using (var ms = new MemoryStream(preamble.Length + body.Length))
                {
                    ms.Write(preamble, 0, preamble.Length);
                    ms.Write(body, 0, body.Length);
                    ms.Position = 0;
                    byteArray = ms.ToArray();
                }
            }
            // byteArray is still null only when the preamble was not requested.
            return byteArray ?? encoding.GetBytes(text);
        }
    }
}
