using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using OfficeSuite.Cef;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using CefSharp;
using System;
using System.Buffers;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Wpf.Core
{
    /// <summary>
    /// Serves mail content contained in a database (through <see cref="IMailMessageLoader"/>) to a browser through the CefSharp library.
    /// Stream must be disposed after using it.
    /// </summary>
    public sealed class MailViewerMessageResourceHandler : IMailMessageResourceHandler
    {
        /// <summary>
        /// Bytes handed to the browser so far; only ever increased, never read back.
        /// </summary>
        private Stream contentStream; //stream was moved to separate task to avoid blocking Cef thread but now we need to make sure that stream is not null when CEF asks for its length
        private const string loadingPageRedirectUrlParam = "loadingPageRedirect";
        private int pos;
        private readonly IMailContext mailContext;
        private readonly IRecyclableMemoryStreamFactory recyclableMemoryStreamManager;
        private readonly ILogger logger;
        private readonly IBrowserContext browserContext;
        private readonly IGlobalSettings settings;
        private readonly IMailMessageLoader mailMessageLoader;

        /// <summary>
        /// Cancel cancels it, so a page still loading when the browser cancels is disposed, not
        /// served.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        public MailViewerMessageResourceHandler(ILogger logger, IBrowserContext browserContext, IGlobalSettings settings, IMailMessageLoader mailMessageLoader, IMailContext mailContext, IRecyclableMemoryStreamFactory recyclableMemoryStreamManager)
        {
            this.mailContext = mailContext;
            this.recyclableMemoryStreamManager = recyclableMemoryStreamManager;
            this.logger = logger;
            this.browserContext = browserContext;
            this.settings = settings;
            this.mailMessageLoader = mailMessageLoader;
        }

        /// <summary>
        /// The viewer page only needs the highlight pattern; the summary argument is ignored here.
        /// </summary>
        private string GenerateMailContextJson(MailMessageSummary mailMessageSummary, IMailContext mailContext)
        {
            var highlightRegex = mailContext.HighlightRegex;

            var obj = new
            {
                highlightRegex,
            };
            // EscapeHtml stops the pattern from closing the script tag; the JavaScript string
            // encoding keeps it inside the single-quoted JSON.parse literal.
            return JavascriptStringEncoder.JavaScriptStringEncode(JsonConvert.SerializeObject(obj, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver(), StringEscapeHandling = StringEscapeHandling.EscapeHtml }));
        }

        private Stream GetLoadingPageStream()
        {
            return GetContentStream(Encoding.UTF8, SharedResources.LoadingPage);
        }

        /// <summary>
        /// A plain substring test, so the marker counts anywhere in the URL.
        /// </summary>
        private bool IsRedirectedFromLoadingPage(string url)
        {
            return url.Contains(loadingPageRedirectUrlParam);
        }

        /// <summary>
        /// Gets the content stream from the specified contents where the first item in the resulting stream will be the encoding preamble.
        /// Ensure you call Dispose on the retrieved stream when completed to make sure the underlying streams are disposed.
        /// </summary>
        /// <param name="encoding">The encoding.</param>
        /// <param name="contents">The contents.</param>
        /// <returns>
        /// Content Stream.
        /// </returns>
        public static Stream GetContentStream(Encoding encoding, params string[] contents)
        {
            // For UTF-8 the stream starts with the three-byte byte order mark, followed by each
            // content string in order.
            var chainedStream = new ChainedStream();
            chainedStream.Add(new MemoryStream(encoding.GetPreamble(), false));

            foreach (var content in contents)
            {
                chainedStream.Add(new MemoryStream(encoding.GetBytes(content), false));
            }

            //Position to beginning of stream
            chainedStream.Seek(0, SeekOrigin.Begin);

            return chainedStream;
        }

        #region IResourceHandler

        /// <summary>
        /// Process request.
        /// </summary>
        /// <param name="request">The request object.</param>
        /// <param name="callback">
        /// The callback object which should be executed when the response is available.
        /// </param>
        /// <returns>
        /// If the request is being handled return true, if you want to immediately cancel the request then return false.
        /// </returns>
        public bool ProcessRequest(IRequest request, ICallback callback)
        {
            // With no mail context true is still returned, but the callback is never continued.
            if (mailContext != null)
            {
                // The loading page is shown while parts download; its redirect back carries the
                // marker so the full message is served next.
                if (mailMessageLoader.RequiredMessagePartDownload(mailContext.MessageId) && !IsRedirectedFromLoadingPage(request.Url))
                {
                    contentStream = GetLoadingPageStream();
                    callback.Continue();
                }
                else
                {
                    // Work runs off the CEF thread; contentStream is set only in the continuation,
                    // just before callback.Continue.
                    Task.Run(async () =>
                    {
                        if (mailContext != null)
                        {
                            var mailMessage = await mailMessageLoader.LoadAsync(mailContext.MessageId, default);
                            var sb = new StringBuilder();
                            sb.AppendLine("<style id='_osm_style'>" + SharedResources.Styles + "</style>");
                            sb.AppendLine($"<style class='_osm-remove'>{SharedResources.LocalStyles}</style>");
                            sb.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/jquery.js'></script>");
                            sb.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/linkify.min.js'></script>");
                            sb.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/linkify-element.min.js'></script>");
                            // The viewer bootstrapper and the highlighting libraries load before
                            // the context script that defines window.mailContext.
                            sb.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/html_viewer_bootstrapper.js'></script>");
                            sb.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/xregexp-all.js'></script>");
                            sb.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/mark.min.js'></script>");
                            sb.AppendLine($"<script class='_osm-remove'> window.mailContext=JSON.parse('{GenerateMailContextJson(mailMessage, mailContext)}')</script>");

                            // The scrollbar size follows the current browser zoom so scrollbars
                            // keep a steady size on screen; the doubled braces produce literal CSS
                            // braces.
                            var scrollbarLength = ZoomUtil.CalculateScrollBarLength(browserContext.ZoomLevel);
                            sb.AppendLine($"<style id='scroll-style' class='_osm-remove'>::-webkit-scrollbar {{ width: {scrollbarLength}px !important; height: {scrollbarLength}px !important; }}</style>");
                            try
                            {
                                return GetContentStream(Encoding.UTF8, sb.ToString(), mailMessageLoader.LoadHtmlBody(mailMessage));
                            }
                            catch
                            {
                                contentStream?.Dispose();
                                throw;
                            }
                        }
                        return null;
                    }, cancellationTokenSource.Token).ContinueWith(task =>
                    {
                        // Faults are logged and contentStream keeps its previous value, possibly
                        // null; the callback still continues.
                        if (task.IsFaulted && task.Exception != null)
                        {
                            logger.LogException(task.Exception);
                        }
                        else if (cancellationTokenSource.IsCancellationRequested)
                        {
                            if (task.Status == TaskStatus.RanToCompletion)
                            {
                                task.Result?.Dispose();
                            }
                        }
                        else
                        {
                            contentStream = task.Result;
                        }
                        callback.Continue();
                    });
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the response headers.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="responseLength">Length of the response.</param>
        /// <param name="redirectUrl">The redirect URL (or null).</param>
        public void GetResponseHeaders(IResponse response, out long responseLength, out string redirectUrl)
        {
            response.MimeType = "text/html";
            response.StatusCode = (int)System.Net.HttpStatusCode.OK;
            response.StatusText = "OK";
            response.ResponseHeaders = new NameValueCollection(StringComparer.InvariantCultureIgnoreCase)
            {
                { "Cache-Control", "no-cache, no-store, must-revalidate" },
                { "Pragma", "no-cache" },
                { "Expires", "0" }
            };
            // A null stream reports a length of zero.
            responseLength = contentStream?.Length ?? 0;
            redirectUrl = null;
        }
        /// <summary>
        /// Reads the response.
        /// </summary>
        /// <param name="dataOut">The data out.</param>
        /// <param name="bytesRead">The bytes read.</param>
        /// <param name="callback">The callback.</param>
        /// <returns>
        /// True if the response has been read, otherwise false.
        /// </returns>
        public bool ReadResponse(Stream dataOut, out int bytesRead, ICallback callback)
        {
            using (callback)
            {
                // Up to the capacity of dataOut is read; only the bytes actually read are written.
                var bytesToRead = (int)dataOut.Length;
                bytesRead = 0;
                var pool = ArrayPool<byte>.Shared;
                // The rented array may be larger than requested and is returned even if Read or
                // Write throws.
                var buffer = pool.Rent(bytesToRead);
                try
                {
                    bytesRead = contentStream.Read(buffer, 0, bytesToRead);
                    dataOut.Write(buffer, 0, bytesRead);
                }
                finally
                {
                    pool.Return(buffer);
                }
                pos += bytesRead;

                return bytesRead > 0;
            }
        }

        public bool CanGetCookie(Cookie cookie)
        {
            return false;
        }

        public bool CanSetCookie(Cookie cookie)
        {
            return false;
        }

        #endregion IResourceHandler

        public void Cancel()
        {
            cancellationTokenSource.Cancel();
        }

        public void Dispose()
        {
            contentStream?.Dispose();
            cancellationTokenSource.Dispose();
        }
    }
}
