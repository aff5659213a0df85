/*
 * Serves a mail message to the viewer's embedded Chromium browser as one HTML page, through
 * CefSharp's resource-handler calls. ProcessRequest returns either the loading page at once or, on
 * a worker task, the message body behind a head of styles, scripts and a JSON context holding the
 * highlight pattern. The task's continuation stores the stream in contentStream and calls
 * callback.Continue. GetResponseHeaders reports its length, and ReadResponse hands it out chunk by
 * chunk. Cancel trips the shared token source, so a stream that is built afterwards gets disposed.
 */
using System;
using System.Buffers;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CefSharp;
using Microsoft.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using OfficeSuite.Cef;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Configuration;

namespace OfficeSuite.Mail.Wpf.Core
{

    public sealed class MailViewerMessageResourceHandler : IMailMessageResourceHandler
    {
        /// <summary>
        /// Running total of the bytes returned by ReadResponse.
        /// </summary>
        private int pos;
        private readonly IMailContext mailContext;
        private readonly RecyclableMemoryStreamManager recyclableMemoryStreamManager;
        private readonly ILogger logger;
        private readonly IGlobalSettings settings;
        private readonly IMailMessageLoader mailMessageLoader;

        /// <summary>
        /// Read by the continuation to decide whether a finished stream is kept or disposed.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// A URL containing this marker bypasses the part-download check and builds the message
        /// directly.
        /// </summary>
        private const string loadingPageRedirectUrlParam = "loadingPageRedirect";

        /// <summary>
        /// Holds the page being served: the loading page, the built message, or null before
        /// ProcessRequest has set it.
        /// </summary>
        private Stream contentStream;
        public MailViewerMessageResourceHandler(
                                    ILogger logger,
                                    IGlobalSettings settings,
                                    IMailMessageLoader mailMessageLoader,
                                    IMailContext mailContext,
                                    RecyclableMemoryStreamManager recyclableMemoryStreamManager)
        {
            this.mailContext = mailContext;
            this.recyclableMemoryStreamManager = recyclableMemoryStreamManager;
            this.logger = logger;
            this.settings = settings;
            this.mailMessageLoader = mailMessageLoader;
        }
        /// <summary>
        /// The page context holds only HighlightRegex, serialized with camel-case names, so the
        /// script sees it as highlightRegex.
        /// </summary>
        private string GenerateMailContextJson(MailMessageSummary mailMessageSummary, IMailContext mailContext)
        {
            var contextObject = new
            {
                HighlightRegex = mailContext.HighlightRegex,                
            };

            var settings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                StringEscapeHandling = StringEscapeHandling.EscapeHtml,
            };
            return JavascriptStringEncoder.JavaScriptStringEncode(JsonConvert.SerializeObject(contextObject, settings));
        }

        private Stream GetLoadingPageStream() => GetContentStream(Encoding.UTF8, SharedResources.LoadingPage);

        /// <summary>
        /// Case-sensitive substring match anywhere in the URL, query string included.
        /// </summary>
        private bool IsRedirectedFromLoadingPage(string url) => url.Contains(loadingPageRedirectUrlParam);

        /// <summary>
        /// One rewound stream of the encoding's preamble followed by each string's bytes. With
        /// Encoding.UTF8 that preamble is the byte order mark.
        /// </summary>
        public static Stream GetContentStream(Encoding encoding, params string[] contents)
        {
            var chainedStream = new ChainedStream();
            chainedStream.Add(new MemoryStream(encoding.GetPreamble(), writable: false));
            foreach (var content in contents)
                chainedStream.Add(new MemoryStream(encoding.GetBytes(content), writable: false));
            chainedStream.Seek(0, SeekOrigin.Begin);
            return chainedStream;
        }

        /// <summary>
        /// Returns true whatever the outcome, claiming the request. A null mailContext skips both
        /// branches.
        /// </summary>
        public bool ProcessRequest(IRequest request, ICallback callback)
        {
            if (mailContext != null)
            {
                // Builds the message when no parts need downloading or when the URL has the
                // marker. In any other case the loading page is served.
                if (!mailMessageLoader.RequiredMessagePartDownload(mailContext.MessageId) || IsRedirectedFromLoadingPage(request.Url))
                {
                    // Loading is moved off the calling thread, and callback.Continue in the
                    // continuation tells CefSharp the data is ready.
                    Task.Run(async () =>
                    {
                        if (mailContext != null)
                        {
                            var mailMessageSummary = await mailMessageLoader.LoadAsync(mailContext.MessageId);
                            var headerBuilder = new StringBuilder();
                            headerBuilder.AppendLine("<style id='_osm_style'>" + SharedResources.Styles + "</style>");
                            headerBuilder.AppendLine("<style class='_osm-remove'>" + SharedResources.LocalStyles + "</style>");
                            headerBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/jquery.js'></script>");
                            headerBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/linkify.min.js'></script>");
                            headerBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/linkify-element.min.js'></script>");
                            // Scripts load in document order: jQuery and linkify first, then the
                            // viewer bootstrapper, xregexp-all and mark.min, and last the inline
                            // script that sets window.mailContext.
                            headerBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/html_viewer_bootstrapper.js'></script>");
                            headerBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/xregexp-all.js'></script>");
                            headerBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/mark.min.js'></script>");
                            headerBuilder.AppendLine($"<script class='_osm-remove'> window.mailContext=JSON.parse('{GenerateMailContextJson(mailMessageSummary, mailContext)}')</script>");

                            try
                            {
                                // The head comes before the message body in the stream. A failure
                                // in LoadHtmlBody is rethrown and turns the task into a faulted
                                // one.
                                return GetContentStream(Encoding.UTF8, headerBuilder.ToString(), mailMessageLoader.LoadHtmlBody(mailMessageSummary));
                            }
                            catch
                            {
                                contentStream?.Dispose();
                                throw;
                            }

                        }
                        // Only reached when mailContext is null inside the task.
                        return null;

                    }, cancellationTokenSource.Token).ContinueWith(task =>
                    {
                        // A fault is logged and no stream is assigned.
                        if (task.IsFaulted && task.Exception != null)
                        {
                            logger.LogException(task.Exception);
                        }
                        else if (cancellationTokenSource.IsCancellationRequested)
                        {
                            // After Cancel, a result that was still produced is disposed because
                            // it will not be served.
                            if (task.Status == TaskStatus.RanToCompletion)
                            {
                                task.Result?.Dispose();
                            }
                        }
                        else
                        {
                            // Normal completion: this stream becomes the response body.
                            contentStream = task.Result;
                        }

                        callback.Continue();
                    });

                }
                else
                {
                    // Synchronous path: the loading page stream is ready before Continue is
                    // called.
                    contentStream = GetLoadingPageStream();
                    callback.Continue();
                }
            }
            return true;
        }

        /// <summary>
        /// Fixed 200 text/html response with Cache-Control private. The length is the stream's
        /// length, or 0 without one.
        /// </summary>
        public void GetResponseHeaders(IResponse response, out long responseLength, out string redirectUrl)
        {
            response.MimeType = "text/html";
            response.StatusCode = 200;
            response.StatusText = "OK";
            response.ResponseHeaders = new NameValueCollection(StringComparer.InvariantCultureIgnoreCase)
            {
                { "Cache-Control", "private" }
            };

            responseLength = contentStream != null ? contentStream.Length : 0;
            redirectUrl = null;
        }

        /// <summary>
        /// Each call reads at most dataOut.Length bytes from contentStream into a pooled buffer and
        /// writes them to dataOut. Returning false once a read yields 0 ends the response.
        /// </summary>
        public bool ReadResponse(Stream dataOut, out int bytesRead, ICallback callback)
        {
            using (callback)
            {
                int count = (int)dataOut.Length;
                bytesRead = 0;

                var pool = ArrayPool<byte>.Shared;
                // The rented array may be larger than count, and only count bytes are used.
                var buffer = pool.Rent(count);
                try
                {
                    count = contentStream.Read(buffer, 0, count);
                    dataOut.Write(buffer, 0, count);
                }
                finally
                {
                    pool.Return(buffer);
                }

                bytesRead = count;
                pos += bytesRead;
                // Example: a 5000-byte page with 4096-byte chunks returns 4096, then 904, then 0
                // and false.
                return bytesRead > 0;
            }
        }

        /// <summary>
        /// No cookies are read or written for these responses.
        /// </summary>
        public bool CanGetCookie(Cookie cookie)
        {
            return false;
        }

        public bool CanSetCookie(Cookie cookie)
        {
            return false;
        }

        /// <summary>
        /// Signals the token only. A load that is already running finishes, and the continuation
        /// disposes its result.
        /// </summary>
        public void Cancel()
        {
            cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Releases the served stream and the token source.
        /// </summary>
        public void Dispose()
        {
            contentStream?.Dispose();
            cancellationTokenSource.Dispose();
        }

    }
}
