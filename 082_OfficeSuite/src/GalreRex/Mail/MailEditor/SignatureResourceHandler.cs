/*
 * Answers a CEF resource request with a signature as an HTML response. ProcessRequest runs a
 * background task that reads the first POST element as text and asks the signature provider for
 * the matching signature. It stores the result as UTF-8 with a byte order mark, then calls
 * Continue or Cancel on CEF's callback. CEF then calls GetResponseHeaders, which reports the
 * stored length. After that it calls ReadResponse, which copies chunks and advances pos. These
 * calls share responseData and pos.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using CefSharp;

using static GalreRex.Mail.MailEditor.SignatureProvider;
using GalreRex.Organizer.Configuration;
using GalreRex.Mail.Cef;

namespace GalreRex.Mail.MailEditor
{
    public class SignatureResourceHandler : ISignatureResourceHandler
    {
        /// <summary>
        /// Signature bytes set by ProcessRequest's continuation and cleared by Dispose.
        /// </summary>
        private byte[] responseData;
        /// <summary>
        /// Offset of the next byte ReadResponse copies out of responseData.
        /// </summary>
        private int pos;

        private readonly ISignatureProvider signatureProvider;
        private readonly IGlobalSettings settings;

        public SignatureResourceHandler(ISignatureProvider signatureProvider, IGlobalSettings settings)
        {
            this.signatureProvider = signatureProvider;
            this.settings = settings;
        }

        /// <summary>
        /// Prepends the encoding's preamble when asked, so for UTF-8 the text "ab" becomes 3 BOM
        /// bytes plus 2, or 5 bytes.
        /// </summary>
        public static byte[] GetByteArray(string text, Encoding encoding, bool includePreamble = true)
        {
            if (includePreamble)
            {
                var preamble = encoding.GetPreamble();
                var mainData = encoding.GetBytes(text);

                using (var memoryStream = new MemoryStream(preamble.Length + mainData.Length))
                {
                    memoryStream.Write(preamble, 0, preamble.Length);
                    memoryStream.Write(mainData, 0, mainData.Length);
                    memoryStream.Position = 0;
                    return memoryStream.ToArray();
                }
            }
            else
            {
                return encoding.GetBytes(text);
            }
        }

        /// <summary>
        /// Returns true at once so CEF waits for the callback; the response is readable only after
        /// Continue is called.
        /// </summary>
        public bool ProcessRequest(IRequest request, ICallback callback)
        {
            Task.Run(() =>
            {
                // Stays empty when there is no POST data, giving a zero-length 200 response.
                byte[] bb = new byte[0];

                using (var postData = request.PostData)
                {
                    if ((postData != null) && (postData.Elements.Count > 0))
                    {
                        var elements = postData.Elements;

                        try
                        {
                            if (1 <= elements.Count)
                            {
                                var element = elements[0];

                                // Only the first element is used, and its bytes are decoded with
                                // the system default code page rather than UTF-8.
                                string rr = Encoding.Default.GetString(element.Bytes);
                                string ss = signatureProvider.GetSignature(rr);

                                bb = GetByteArray(signatureProvider.GetSignature(rr), Encoding.UTF8);
                            }
                        }
                        finally
                        {
                            // Elements are disposed even if the provider throws, before the fault
                            // reaches the continuation.
                            foreach (var element in elements)
                            {
                                element.Dispose();
                            }
                        }
                    }
                }

                return bb ?? new byte[0];
            })
                .ContinueWith(task =>
                {
                    // A faulted task would rethrow from task.Result, so CEF is told to cancel
                    // instead.
                    if (task.IsFaulted || task.IsCanceled)
                    {
                        callback.Cancel();
                        return;
                    }

                    this.responseData = task.Result;
                    callback.Continue();
                });

            return true;
        }

        public void GetResponseHeaders(IResponse response, out long responseLength, out string redirectUrl)
        {
            response.MimeType = "text/html";
            response.StatusCode = 200;
            response.StatusText = "OK";

            response.ResponseHeaders = new NameValueCollection(StringComparer.InvariantCultureIgnoreCase)
            {
                { "Cache-Control", "no-cache, no-store, must-revalidate" }, // HTTP 1.1.
                { "Pragma", "no-cache" }, // HTTP 1.0.
                { "Expires", "0" }, // Proxies.
                { "Access-Control-Allow-Origin", "*" }
            };
            // Reports the whole signature length, such as 5 for the "ab" example, or 0 when
            // nothing was stored.
            responseLength = responseData?.Length ?? 0L;
            redirectUrl = null;
        }

        public bool ReadResponse(Stream dataOut, out int bytesRead, ICallback callback)
        {
            // The stream's length is the space CEF offers for this chunk.
            int availableBytes = (int)dataOut.Length;
            // Returning false with no bytes ends the response.
            if ((availableBytes == 0) || (pos >= responseData.Length))
            {
                bytesRead = 0;
                return false;
            }

            // Copies at most what remains: with 5000 bytes, pos 4096 and a 4096-byte buffer, 904
            // bytes are written.
            availableBytes = Math.Min(availableBytes, responseData.Length - pos);

            dataOut.Write(responseData, pos, availableBytes);
            pos += availableBytes;

            bytesRead = availableBytes;
            return true;
        }
        /// <summary>
        /// Cookies are neither sent with this request nor stored from its response.
        /// </summary>
        public bool CanGetCookie(Cookie cookie)
        {
            return false;
        }

        public bool CanSetCookie(Cookie cookie)
        {
            return false;
        }

        public void Cancel()
        {
        }

        public void Dispose()
        {
            responseData = null;
        }
    }
}
