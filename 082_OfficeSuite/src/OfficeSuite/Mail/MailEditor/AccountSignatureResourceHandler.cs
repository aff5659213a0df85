/*
 * Serves an account's signature as an HTML response to the embedded Chromium browser. The request
 * URL's query supplies an account id and a compose kind. The kind is mapped to a signature type,
 * the provider supplies the signature text, and a background task writes it into the response
 * stream before telling CEF to continue. Response headers forbid caching, so the browser requests
 * the signature again each time.
 */
using CefSharp;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Configuration;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace OfficeSuite.Mail.MailEditor;

public class AccountSignatureResourceHandler : ResourceHandler, IAccountSignatureResourceHandler, IResourceHandler
{
    private readonly ISignatureProvider signatureProvider;
    private readonly IGlobalSettings settings;
    private readonly OfficeSuite.Framework.ILogger logger;
    /// <summary>
    /// The stream starts as null because each request sets it once the signature is known.
    /// </summary>
    public AccountSignatureResourceHandler(ISignatureProvider signatureProvider, IGlobalSettings settings, OfficeSuite.Framework.ILogger logger) : base("text/html", (Stream)null, false, (string)null)
    {
        this.signatureProvider = signatureProvider;
        this.settings = settings;
        this.logger = logger;
        // The handler disposes the per-request MemoryStream after CEF has read it.
        base.AutoDisposeStream = true;
        base.Headers.Add(new NameValueCollection(StringComparer.InvariantCultureIgnoreCase){{ "Cache-Control", "no-cache, no-store, must-revalidate" }, { "Pragma", "no-cache" }, { "Expires", "0" }});
    }

    public override CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
    {
        Task.Run(() =>
        {
            try
            {
                var uri = new Uri(request.Url);
                var query = HttpUtility.ParseQueryString(uri.Query);

                var accountGuid = query.Get("guid");
                var composeType = query.Get("composeType");

                // A missing or unknown composeType stays None. For example, composeType=ReplyAll
                // maps to Reply, the same type as Reply.
                var accountSignatureType = AccountSignatureType.None;
                switch (composeType)
                {
                    case "New":
                        accountSignatureType = AccountSignatureType.New;
                        break;
                    case "Reply":
                    case "ReplyAll":
                        accountSignatureType = AccountSignatureType.Reply;
                        break;
                    case "Forward":
                        accountSignatureType = AccountSignatureType.Forward;
                        break;
                }

                var signature = signatureProvider.GetSignature(accountGuid, accountSignatureType);
                
                // Passing true includes the UTF-8 preamble in the bytes.
                var contentBytes = GetByteArray(signature, Encoding.UTF8, true);
                Stream = new MemoryStream(contentBytes);
                StatusCode = 200;
            }
            catch
            {
                // The status is set before rethrowing, so the response reports a failure.
                StatusCode = 500;
                throw;
            }
            finally
            {
                // This runs on success and on failure, so CEF is never left waiting for the
                // response.
                callback.Continue();
            }


        }).Forget(logger);


        // CEF waits for callback.Continue instead of reading the response now.
        return CefReturnValue.ContinueAsync;
    }
}
