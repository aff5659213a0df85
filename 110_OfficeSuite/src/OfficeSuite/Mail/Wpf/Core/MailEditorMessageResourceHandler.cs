/*
 * Serves a mail message to the editor's embedded Chromium browser as one HTML page, through
 * CefSharp's resource-handler calls. ProcessRequest chooses between the loading page and the
 * message. The message is loaded on a worker task, which builds a head of styles, scripts,
 * templates and a JSON context, and the continuation stores the combined stream in contentStream
 * before calling callback.Continue. GetResponseHeaders then reports that stream's length, and
 * ReadResponse drains it one chunk at a time until a read yields zero bytes. Cancel trips the
 * shared token source, so a result that arrives afterwards is disposed instead of stored.
 */
using System;
using System.Buffers;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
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
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.MailEditor;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Configuration;

namespace OfficeSuite.Mail.Wpf.Core
{

    public sealed class MailEditorMessageResourceHandler : IMailMessageResourceHandler
    {
        /// <summary>
        /// Running total of the bytes handed to Chromium across all ReadResponse calls.
        /// </summary>
        private int pos;
        private readonly IMailContext mailContext;
        private readonly RecyclableMemoryStreamManager recyclableMemoryStreamManager;
        private readonly ILogger logger;
        private readonly IGlobalSettings settings;
        private readonly IMailMessageLoader mailMessageLoader;

        /// <summary>
        /// Checked in the continuation: once Cancel has fired, a stream that still got built is
        /// disposed rather than kept in contentStream.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// A request URL containing this marker skips the part-download check in ProcessRequest and
        /// goes straight to building the message.
        /// </summary>
        private const string loadingPageRedirectUrlParam = "loadingPageRedirect";

        /// <summary>
        /// Null until ProcessRequest fills it with either the loading page or the built message;
        /// while it is null, GetResponseHeaders reports length 0 and ReadResponse returns false at
        /// once.
        /// </summary>
        private Stream contentStream;

        public MailEditorMessageResourceHandler(ILogger logger,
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
        /// Builds the JSON that the page gets as window.mailContext. Each header field falls back
        /// to an empty string when the summary or the field is null, and addresses are joined with
        /// a bare comma, so two recipients give "a@x,b@y".
        /// </summary>
        private string GenerateMailContextJson(MailMessageSummary mailMessageSummary, IMailContext mailContext)
        {
            var from = string.Join(",", mailMessageSummary?.From?.Select(addr => addr.ToString()) ?? Enumerable.Empty<string>());
            var sent = mailMessageSummary?.LocalDate.ToString() ?? string.Empty;
            var to = string.Join(",", mailMessageSummary?.To?.Select(addr => addr.ToString()) ?? Enumerable.Empty<string>());
            var cc = string.Join(",", mailMessageSummary?.Cc?.Select(addr => addr.ToString()) ?? Enumerable.Empty<string>());
            var subject = mailMessageSummary?.Subject ?? string.Empty;

            // New messages get NoBody. Any other compose type gets Html when the body carries the
            // Html flag and Text otherwise, and Text also covers a null summary or body. Example:
            // a reply to a message whose Body.Types is Html|Text yields Html.
            var bodyTypes = mailContext.MailComposeType == MailComposeType.New
                ? MailMessagePartTypes.NoBody
                : (mailMessageSummary?.Body != null && mailMessageSummary.Body.Types.HasFlag(MailMessagePartTypes.Html)
                    ? MailMessagePartTypes.Html
                    : MailMessagePartTypes.Text);

            var contextObject = new
            {
                From = from,
                Sent = sent,
                To = to,
                Cc = cc,
                Subject = subject,
                BodyTypes = bodyTypes,
                AccountGuid = mailContext.AccountGuid,
                IsPremium = mailContext.IsPremium,
                MailComposeType = mailContext.MailComposeType.ToString(),
                IsRightToLeft = mailContext.IsRightToLeft,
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
        /// Plain case-sensitive substring test, so any URL containing the marker counts, for
        /// example one ending in ?loadingPageRedirect=1.
        /// </summary>
        private bool IsRedirectedFromLoadingPage(string url) => url.Contains(loadingPageRedirectUrlParam);

        /// <summary>
        /// Chains the encoding's preamble and then each content string, encoded in turn, into one
        /// stream rewound to the start. For UTF-8 the preamble is the three-byte byte order mark,
        /// so the head and the body read as a single UTF-8 document.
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
        /// Returns true whatever the outcome, which claims the request. With a null mailContext
        /// neither branch runs.
        /// </summary>
        public bool ProcessRequest(IRequest request, ICallback callback)
        {
            if (mailContext != null)
            {
                // The message is built only when no parts need downloading or the URL carries the
                // marker. Otherwise the loading page is returned at once.
                if (!mailMessageLoader.RequiredMessagePartDownload(mailContext.MessageId) || IsRedirectedFromLoadingPage(request.Url))
                {
                    // Loading runs on a worker thread, so ProcessRequest returns right away. The
                    // continuation stores the result and calls callback.Continue, which lets
                    // CefSharp move on to GetResponseHeaders.
                    Task.Run(async () =>
                    {
                        if (mailContext != null)
                        {
                            var mailMessageSummary = await mailMessageLoader.LoadAsync(mailContext.MessageId);
                            var headerBuilder = new StringBuilder();
                            // Classic script tags run in document order, so jQuery and the linkify
                            // scripts load before html_editor_bootstrapper.js. The templates carry
                            // the new-message and reply or forward markup.
                            headerBuilder.AppendLine("<style id='_osm_style'>" + SharedResources.Styles + "</style>");
                            headerBuilder.AppendLine("<style class='_osm-remove'>" + SharedResources.LocalStyles + "</style>");
                            headerBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/jquery.js'></script>");
                            headerBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/linkify.min.js'></script>");
                            headerBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/linkify-element.min.js'></script>");
                            headerBuilder.AppendLine($"<template class='_osm-remove _osm-new-message-content'>{MailEditorResources.NewMessageTemplate}</template>");
                            headerBuilder.AppendLine($"<template class='_osm-remove _osm-reply-forward-header'>{MailEditorResources.ReplyMessageTemplate}</template>");
                            headerBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/html_editor_bootstrapper.js'></script>");
                            headerBuilder.AppendLine($"<script class='_osm-remove'> window.mailContext=JSON.parse('{GenerateMailContextJson(mailMessageSummary, mailContext)}')</script>");

                            try
                            {
                                // The head comes first and the HTML body second in the final
                                // stream. An exception from LoadHtmlBody is rethrown and becomes a
                                // faulted task, which the continuation logs.
                                return GetContentStream(Encoding.UTF8, headerBuilder.ToString(), mailMessageLoader.LoadHtmlBody(mailMessageSummary));
                            }
                            catch
                            {
                                contentStream?.Dispose();
                                throw;
                            }

                        }
                        // Reached only when mailContext is null inside the task, and it yields no
                        // stream.
                        return null;

                    }, cancellationTokenSource.Token).ContinueWith(task =>
                    {
                        // A fault is logged and contentStream keeps its previous value. Continue
                        // runs in every branch.
                        if (task.IsFaulted && task.Exception != null)
                        {
                            logger.LogException(task.Exception);
                        }
                        else if (cancellationTokenSource.IsCancellationRequested)
                        {
                            // A stream built after Cancel is disposed here because nothing will
                            // read it. A task cancelled before it started has no result to
                            // release.
                            if (task.Status == TaskStatus.RanToCompletion)
                            {
                                task.Result?.Dispose();
                            }
                        }
                        else
                        {
                            // Normal completion: the built stream becomes the response body.
                            contentStream = task.Result;
                        }

                        // Runs after each outcome of the task, so CefSharp can go on to the
                        // headers.
                        callback.Continue();
                    });

                }
                else
                {
                    // The loading page is built synchronously, so Continue is called before
                    // ProcessRequest returns.
                    contentStream = GetLoadingPageStream();
                    callback.Continue();
                }
            }
            return true;
        }

        /// <summary>
        /// Each response is reported as 200 text/html with Cache-Control private. Its length is
        /// taken from contentStream, or 0 when that is null.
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
        /// CefSharp calls this repeatedly. Each call copies at most dataOut.Length bytes from
        /// contentStream and advances it, and the response ends when the method returns false,
        /// either because there is no stream or because a read returned 0.
        /// </summary>
        public bool ReadResponse(Stream dataOut, out int bytesRead, ICallback callback)
        {
            using (callback)
            {
                // dataOut's length is the room Chromium offers for this chunk.
                int count = (int)dataOut.Length;
                bytesRead = 0;
                if (contentStream == null)
                {
                    return false;
                }

                var pool = ArrayPool<byte>.Shared;
                // Rent can hand back a larger array, so only the first count bytes are read and
                // written.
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
                // Example: a 10000-byte stream read in 4096-byte chunks gives 4096, 4096 and 1808,
                // then 0 with false.
                return bytesRead > 0;
            }
        }

        /// <summary>
        /// No cookies are sent or stored for these responses.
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
        /// Only signals the token. A load that has already started keeps running, and the
        /// continuation disposes its result.
        /// </summary>
        public void Cancel()
        {
            cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Releases the current stream and the token source.
        /// </summary>
        public void Dispose()
        {
            contentStream?.Dispose();
            cancellationTokenSource.Dispose();
        }
    }
}
