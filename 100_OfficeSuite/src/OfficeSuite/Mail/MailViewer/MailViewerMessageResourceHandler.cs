/*
 * Serves the HTML page for the message held by a MailViewerContext to the embedded Chromium
 * browser. When CEF requests the page, ProcessRequestAsync looks up the mail account. A background
 * task then loads the message summary, any translation and the HTML body, puts a header of scripts
 * and styles in front of the body, and exposes the result as Stream before resuming the request
 * through the callback. Each response carries no-cache headers and a Content-Security-Policy tied
 * to a nonce generated per handler instance.
 */
using System.Collections.Specialized;
using System.IO;
using MimeKit.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using CefSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Interfaces;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
namespace OfficeSuite.Mail.MailViewer;

public sealed class MailViewerMessageResourceHandler : ResourceHandler, IMailMessageResourceHandler
{
    private const string loadingPageRedirectUrlParam = "loadingPageRedirect";

    /// <summary>
    /// Each handler instance gets its own nonce, made from 16 random bytes that encode to a
    /// 24-character Base64 string. The same value appears in the CSP header and in every inline
    /// script tag of the page header.
    /// </summary>
    private readonly string scriptNonce = Convert.ToBase64String(NewNonce());

    /// <summary>
    /// Fills the buffer from the cryptographic random number generator and disposes the generator
    /// afterwards.
    /// </summary>
    private static byte[] NewNonce()
    {
        var bytes = new byte[16];
        using (var random = RandomNumberGenerator.Create())
        {
            random.GetBytes(bytes);
        }

        return bytes;
    }

    private readonly MailViewerContext mailViewerContext;
    private readonly IMemoryStreamFactory recyclableMemoryStreamManager;
    private readonly IUserManager userManager;
    private readonly IMailApplication application;
    private readonly ILogger logger;
    private readonly IBrowserContext browserContext;
    private readonly IGlobalSettings settings;

    public MailViewerMessageResourceHandler(
        IMailApplication application,
        ILogger logger,
        IBrowserContext browserContext,
        IGlobalSettings settings,
        MailViewerContext mailViewerContext,
        IMemoryStreamFactory recyclableMemoryStreamManager,
        IUserManager userManager)
    {
        this.mailViewerContext = mailViewerContext;
        this.recyclableMemoryStreamManager = recyclableMemoryStreamManager;
        this.userManager = userManager;
        this.application = application;
        this.logger = logger;
        this.browserContext = browserContext;
        this.settings = settings;

        // With AutoDisposeStream set, the base ResourceHandler disposes the assigned Stream
        // together with the handler.
        AutoDisposeStream = true;
        // Header names compare case-insensitively. The script-src policy admits same-origin
        // scripts, the embedded resource URL and inline scripts carrying this instance's nonce.
        // That is why each inline script below has the nonce and each external script loads from
        // EmbeddedResourceUrl.
        Headers.Add(new NameValueCollection(StringComparer.InvariantCultureIgnoreCase) {
            { "Cache-Control", "no-cache, no-store, must-revalidate" },
            { "Pragma", "no-cache" },
            { "Expires", "0" },
            { "Content-Security-Policy", "script-src 'self' " + settings.EmbeddedResourceUrl + " 'nonce-" + scriptNonce + "'" }
        });
    }

    private string GenerateMailContextJson(MailMessageSummary mailMessageSummary, MailViewerContext mailViewerContext, string translatedContent)
    {
        // Only these three values reach the page. The camel-case resolver turns them into the keys
        // highlightRegex, zoomLevel and translatedContent.
        var mailInitializationData = new { mailViewerContext.HighlightRegex, browserContext.ZoomLevel, TranslatedContent = translatedContent };
        var jsonString = JsonConvert.SerializeObject(mailInitializationData, new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            StringEscapeHandling = StringEscapeHandling.EscapeHtml
        });

        var jsEncodedText = OfficeSuite.Cef.JavascriptStringEncoder.JavaScriptStringEncode(jsonString);
        return jsEncodedText;

    }

    private Stream GetLoadingPageStream()
    {
        return GetContentStream(Encoding.UTF8, SharedResources.LoadingPage);
    }

    private bool IsRedirectedFromLoadingPage(string url){
        return url.Contains(loadingPageRedirectUrlParam);
    }

    /// <summary>
    /// Chains the encoding's preamble, which for Encoding.UTF8 is the three-byte byte order mark,
    /// followed by each content string in order. Empty contents yield a stream holding only the
    /// preamble. The read-only parts are added with leaveOpen false, so disposing the chain
    /// disposes them too. The seek puts reading back at the preamble.
    /// </summary>
    public static Stream GetContentStream(Encoding encoding, params string[] contents)
    {
        var stream = new ChainedStream();
        stream.Add(new MemoryStream(encoding.GetPreamble(), false), false);
        foreach (var content in contents)
        {
            stream.Add(new MemoryStream(encoding.GetBytes(content), false), false);
        }
        stream.Seek(0, SeekOrigin.Begin);
        return stream;
    }
        
    public override CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
    {
        // These defaults are what CEF gets when there is no context or no matching account. In
        // those cases no Stream is assigned.
        var result = CefReturnValue.Continue;
        StatusCode = 200;
        if (mailViewerContext != null)
        {
            // A non-null context is assumed to always have a Message.
            var mailAccount = application.GetAccount<IMailAccount>(mailViewerContext.Message.Account);
            if (mailAccount != null)
            {
                // ContinueAsync tells CEF the response is not ready yet. The request waits until
                // callback.Continue runs in the finally block.
                result = CefReturnValue.ContinueAsync;

                Task.Run(async () =>
                {
                    try
                    {
                        // The message id is cast to ulong here and in the translation lookup
                        // below.
                        var mailMessageSummary = await mailAccount.MailMessageLoader.LoadAsync((ulong)mailViewerContext.Message.Id);
                        var translatedContent = string.Empty;
                        // Translated HTML is loaded only for Premium users with an active
                        // translation for this message; otherwise it stays empty, which the page
                        // script reads as no translation.
                        if (userManager.User.SubscriptionType == Organizer.Common.Interfaces.SubscriptionType.Premium && mailAccount.Translations.HasActiveTranslation((ulong)mailViewerContext.Message.Id))
                        {
                            translatedContent = mailAccount.MailMessageLoader.LoadTranslatedHtmlBody(mailMessageSummary);
                        }
                        var mailContextJson = GenerateMailContextJson(mailMessageSummary, mailViewerContext, translatedContent);
                        var stringBuilder = new StringBuilder();

                        // The order of these lines matters. initializationData is set first so
                        // that later scripts can read it, and jquery.js loads before the inline
                        // script that uses $.
                        stringBuilder.AppendLine($"<script nonce='{scriptNonce}' class='_osm-remove'> window.initializationData=JSON.parse('{mailContextJson}')</script>");
                        stringBuilder.AppendLine($"<style id='_osm_style'>{SharedResources.Styles}</style>");
                        stringBuilder.AppendLine($"<style class='_osm-remove'>{SharedResources.LocalStyles}</style>");
                        stringBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/jquery.js'></script>");
                        // When translated content is present, the root element gets the osm-hidden
                        // class before the remaining scripts and the message body load.
                        stringBuilder.AppendLine($"<script nonce='{scriptNonce}' class='_osm-remove'>var translatedContent = window.initializationData.translatedContent;if (translatedContent !== '') {{$(document.documentElement).addClass('osm-hidden');}}</script>");
                        stringBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/linkify.min.js'></script>");
                        stringBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/linkify-element.min.js'></script>");
                        stringBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/application.js'></script>");
                        stringBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/html-view.js'></script>");
                        stringBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/mail-viewer-application.js'></script>");
                        stringBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/xregexp-all.js'></script>");
                        stringBuilder.AppendLine($"<script class='_osm-remove' src='{settings.EmbeddedResourceUrl}/mark.min.js'></script>");

                        // A scrollbar thickness is derived from the browser zoom level and written
                        // as the px width and height of the webkit scrollbars.
                        var zoomScaling = ZoomUtil.CalculateScrollBarCollapsedLength(browserContext.ZoomLevel);
                        stringBuilder.AppendLine($"<style id='scroll-style' class='_osm-remove'>::-webkit-scrollbar {{ width: {zoomScaling}px !important; height: {zoomScaling}px !important; }}</style>");        

                        // The header markup comes before the message HTML in the stream, so its
                        // scripts and styles are parsed ahead of the body.
                        Stream = GetContentStream(Encoding.UTF8,
                            stringBuilder.ToString(),
                            mailAccount.MailMessageLoader.LoadHtmlBody(mailMessageSummary));
                    }
                    catch
                    {
                        // On any failure the status becomes 500 and the exception is rethrown into
                        // the task handed to Forget with the logger. Stream may then be
                        // unassigned.
                        StatusCode = 500;
                        throw;
                    }
                    finally
                    {
                        // Runs on both success and failure, so the request paused by ContinueAsync
                        // is always resumed.
                        callback.Continue();
                    }
                }).Forget(logger);
            }
            else
            {
                logger.LogError("MailViewerMessageResourceHandler.ProcessRequestAsync: mailAccount is null");
                // Logs the Guid of the account that could not be resolved. The request then
                // continues with status 200 and no content stream.
                logger.LogError($"MailViewerMessageResourceHandler.ProcessRequestAsync: mailViewerContext.Message.Account.Guid is {mailViewerContext.Message.Account.Guid}");
            }
        }

        return result;
    }
}
