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
    public sealed class MailEditorMessageResourceHandler : IMailMessageResourceHandler
    {
        private Stream contentStream; //stream was moved to separate task to avoid blocking Cef thread but now we need to make sure that stream is not null when CEF asks for its length
        private const string loadingPageRedirectUrlParam = "loadingPageRedirect";
        /// <summary>
        /// Bytes handed to the browser so far; only ever increased, never read back.
        /// </summary>
        private int pos;
        private readonly IMailContext mailContext;
        private readonly ILogger logger;
        private readonly IGlobalSettings settings;
        private readonly IMailMessageLoader mailMessageLoader;

        /// <summary>
        /// Cancel cancels it, so a page still loading when the browser cancels is disposed, not
        /// served; Dispose releases it.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        public MailEditorMessageResourceHandler(ILogger logger, IGlobalSettings settings, IMailMessageLoader mailMessageLoader, IMailContext mailContext)
        {
            this.mailContext = mailContext;
            this.logger = logger;
            this.settings = settings;
            this.mailMessageLoader = mailMessageLoader;
        }

        /// <summary>
        /// Builds the window.mailContext payload for the editor page. A null summary yields empty
        /// strings and Plain as the part type, so a missing message still gives valid JSON.
        /// </summary>
        private string GenerateMailContextJson(MailMessageSummary mailMessageSummary, IMailContext mailContext)
        {
            const string delimiter = ",";
            // Addresses are joined with a bare comma and no space, so two senders come out as
            // "a@x,b@y".
            var from = string.Join(delimiter, mailMessageSummary?.From?.Select(addr => addr.ToString()) ?? Enumerable.Empty<string>());
            var date = mailMessageSummary?.LocalDate.ToString() ?? string.Empty;
            var to = string.Join(delimiter, mailMessageSummary?.To?.Select(addr => addr.ToString()) ?? Enumerable.Empty<string>());
            var cc = string.Join(delimiter, mailMessageSummary?.Cc?.Select(addr => addr.ToString()) ?? Enumerable.Empty<string>());
            var subject = mailMessageSummary?.Subject ?? string.Empty;
            // Html is chosen only when the body types carry the Html flag; any other mix, or a
            // null body, falls back to Plain.
            var mailMessagePartType = mailMessageSummary?.Body?.Types.HasFlag(MailMessagePartTypes.Html) == true
                ? MailMessagePartTypes.Html
                : MailMessagePartTypes.Plain;
            var accountGuid = mailContext.AccountGuid;
            var isPremium = mailContext.IsPremium;
            var isRtl = mailContext.IsRightToLeft;

            var obj = new
            {
                from,
                date,
                to,
                cc,
                subject,
                mailMessagePartType,
                accountGuid,
                isPremium,
                mailComposeType = mailContext.MailComposeType.ToString(),
                isRtl,
            };
            // EscapeHtml keeps characters such as < and > from closing the surrounding script tag,
            // and the JavaScript string encoding makes the JSON safe inside the single-quoted
            // JSON.parse literal built in ProcessRequest.
            return JavascriptStringEncoder.JavaScriptStringEncode(JsonConvert.SerializeObject(obj, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver(), StringEscapeHandling = StringEscapeHandling.EscapeHtml }));
        }

        private Stream GetLoadingPageStream()
        {
            return GetContentStream(Encoding.UTF8, SharedResources.LoadingPage);
        }

        /// <summary>
        /// A plain substring test, so the marker counts anywhere in the URL, not only as a query
        /// key.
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
            // The preamble is added first, so for UTF-8 the stream starts with the three-byte byte
            // order mark before any content.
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
            // With no mail context nothing is produced, yet true is still returned and the
            // callback is never continued.
            if (mailContext != null)
            {
                // While parts are still downloading the loading page is served first; the loading
                // page later requests the URL again with the redirect marker, which skips this
                // branch and serves the real message.
                if (mailMessageLoader.RequiredMessagePartDownload(mailContext.MessageId) && !IsRedirectedFromLoadingPage(request.Url))
                {
                    contentStream = GetLoadingPageStream();
                    callback.Continue();
                }
                else
                {
                    // Loading runs off the CEF thread; contentStream is only set once the
                    // continuation runs, just before callback.Continue, so the browser must not
                    // ask for headers before then.
                    Task.Run(async () =>
                    {
                        if (mailContext != null)
                        {
                            var mailMessage = await mailMessageLoader.LoadAsync(mailContext.MessageId, default);
                            var sb = new StringBuilder();
                            // Order matters: styles, then jQuery and the linkify scripts, then the
                            // templates, then the bootstrapper, and last the context script that
                            // sets window.mailContext.
                            sb.AppendLine("<style id='_osm_style'>" + SharedResources.Styles + "</style>");
                            sb.AppendLine($"<style class='_osm-remove'>{SharedResources.LocalStyles}</style>");
                            sb.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/jquery.js'></script>");
                            sb.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/linkify.min.js'></script>");
                            sb.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/linkify-element.min.js'></script>");
                            sb.AppendLine($"<template class='_osm-remove _osm-new-message-content'>{MailEditorResources.NewMessageTemplate}</template>");
                            sb.AppendLine($"<template class='_osm-remove _osm-reply-forward-header'>{MailEditorResources.ReplyMessageTemplate}</template>");
                            sb.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/html_editor_bootstrapper.js'></script>");
                            sb.AppendLine($"<script class='_osm-remove'> window.mailContext=JSON.parse('{GenerateMailContextJson(mailMessage, mailContext)}')</script>");
                            try
                            {
                                // The header block and the message body become two segments after
                                // the preamble in one stream.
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
                        // On a fault the error is only logged and contentStream keeps its previous
                        // value, possibly null, but the callback is still continued so the request
                        // does not hang.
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
            // A null stream reports a length of zero rather than throwing.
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
                // Up to the capacity of dataOut is read, and only the bytes contentStream
                // actually returned are written and reported.
                var bytesToRead = (int)dataOut.Length;
                bytesRead = 0;
                if (contentStream == null)
                {
                    return false;
                }
                var pool = ArrayPool<byte>.Shared;
                // Rent may hand back a larger array; only the first bytesToRead bytes are used,
                // and the array is returned in finally even if Read or Write throws.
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

        /// <summary>
        /// Cookies are neither read from nor stored for these responses.
        /// </summary>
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

        /// <summary>
        /// Disposes the served stream, which also closes the chained segment streams.
        /// </summary>
        public void Dispose()
        {
            contentStream?.Dispose();
            cancellationTokenSource.Dispose();
        }
    }
}
