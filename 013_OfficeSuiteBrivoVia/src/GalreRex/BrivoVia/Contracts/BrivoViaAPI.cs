/*
 * Client for a remote service's command API. It covers sign-in and registration, profile settings,
 * file storage and sync, collaboration sessions, key-value bins, payments, subscriptions, device
 * info and review links. Nearly every public method follows one path. It serializes each argument
 * with Stringify and a JsonTypeInfo from BrivoViaJson.Context into a NameValueCollection, then
 * passes that collection with a path and a command name to CreateUploadData. It then sends the
 * result through GetServerResponseAsync for a typed reply, or through CallApi when no typed result
 * is read. Overloads taking account and token use the CreateUploadData variant with those two
 * arguments; the rest use the variant without them. Private helpers near the end build the shared
 * request objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GalreRex.BrivoVia.Conversions;
using GalreRex.BrivoVia.Data;
using GalreRex.BrivoVia.Data.UploadRequests;
using GalreRex.BrivoVia.Exceptions;
using GalreRex.BrivoVia.Serialization;

#pragma warning disable CS8618

namespace GalreRex.BrivoVia.Contracts
{
    /// <summary>
    /// Adds only the mapping from each call to its path, command and parameter names.
    /// CreateUploadData, Stringify, CallApi, the GetServer… methods, CheckLoggedInAndThrow and
    /// FileStreamType are inherited, since none of them is declared here. The class holds no
    /// mutable state of its own, so its methods do not depend on one another's call order.
    /// </summary>
    public class BrivoViaAPI : BrivoViaApiBase, IBrivoViaAPI
    {
        /// <summary>
        /// Path shared by the payment, extended-feature, channel-product and pricing-plan commands,
        /// so they stay on one spelling.
        /// </summary>
        private const string PaymentsPath = "payments";

        /// <summary>
        /// Forwards all five settings to the base class unchanged; nothing is checked or stored in
        /// this class.
        /// </summary>
        public BrivoViaAPI(
            string appId,
            string deviceId,
            string apiUrl,
            string apiLang,
            string clientVersion)
            : base(appId, deviceId, apiUrl, apiLang, clientVersion)
        {
        }

        /// <summary>
        /// Signs in with an id and password through auth/sign-in and parses the reply as LoginData.
        /// It uses the CreateUploadData overload without account and token.
        /// </summary>
        public Task<LoginData> Login(string id, string password, CancellationToken ct)
        {
            // Both credentials are serialized with the string type info, as are the other string
            // fields in this class, rather than being placed in the collection raw.
            var requestParams = new NameValueCollection(2)
            {
                ["id"] = Stringify(id, BrivoViaJson.Context.String),
                ["password"] = Stringify(password, BrivoViaJson.Context.String),
            };

            var uploadData = CreateUploadData("auth", "sign-in", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.LoginData, ct);
        }

        /// <summary>
        /// Register and in case of success, automatically login.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="password"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public Task<LoginData> Register(string id, string password, CancellationToken ct)
        {
            // Same two fields as Login; only the command sent below differs.
            var requestParams = new NameValueCollection(2)
            {
                ["id"] = Stringify(id, BrivoViaJson.Context.String),
                ["password"] = Stringify(password, BrivoViaJson.Context.String),
            };

            // Sends auth/register, and the reply is read as LoginData, the same type Login
            // returns.
            var uploadData = CreateUploadData("auth", "register", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.LoginData, ct);
        }

        /// <summary>
        /// Register and in case of success, automatically login.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="password"></param>
        /// <param name="fullName"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public Task<LoginData> RegisterWithName(string id, string password, string fullName, CancellationToken ct)
        {
            // Extends the Register parameter set with fullName as a third serialized field.
            var requestParams = new NameValueCollection(3)
            {
                ["id"] = Stringify(id, BrivoViaJson.Context.String),
                ["password"] = Stringify(password, BrivoViaJson.Context.String),
                ["fullName"] = Stringify(fullName, BrivoViaJson.Context.String),
            };

            var uploadData = CreateUploadData("auth", "register-with-name", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.LoginData, ct);
        }
        /// <summary>
        /// Sends applications/validate-email-address. The email and source travel as one serialized
        /// ValidationRequest, next to a timestamp and a sign value derived from that timestamp and
        /// appSecret. No account or token is used.
        /// </summary>
        public Task<ValidateEmailData> ValidateEmail(string appSecret, string email, string source, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(3);
            var validationRequest = new ValidationRequest
            {
                Email = email,
                Source = source
            };

            // Seconds since the Unix epoch, read once so that the same value goes into the signed
            // string and into the ts field. Reading the clock twice could let the two values
            // differ.
            var ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            // The command and path are held in locals because each appears twice, in the signed
            // string and in the CreateUploadData call, and the two uses must match.
            var command = "validate-email-address";
            var path = "applications";

            // The field order is fixed as path, command, ts, then secret, joined with ampersands.
            // Changing the order, names or separators changes the resulting sign value.
            var stringToSign = $"path={path}&command={command}&ts={ts}&secret={appSecret}";
            // The sign is the Base64 text of the UTF-8 bytes of that string. Every 3 input bytes
            // become 4 output characters, so a 60-byte string yields an 80-character sign.
            var sign = Convert.ToBase64String(Encoding.UTF8.GetBytes(stringToSign));

            requestParams["validation-request"] = Stringify(validationRequest, BrivoViaJson.Context.ValidationRequest);
            requestParams["sign"] = sign;
            // ts is serialized with the Int64 type info here, while the signed string above embeds
            // its plain decimal text through interpolation.
            requestParams["ts"] = Stringify(ts, BrivoViaJson.Context.Int64);

            var uploadData = CreateUploadData(path, command, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.ValidateEmailData, ct);
        }

        /// <summary>
        /// Maps the flag to the strings "yes" or "no" for profile/update-marketing-consent. It
        /// always passes CancellationToken.None, so the caller has no way to cancel the request.
        /// </summary>
        public Task UpdateMarketingConsent(bool enable, string account, string token)
        {
            var requestParams = new NameValueCollection(1)
            {
                ["status"] = Stringify(enable ? "yes" : "no", BrivoViaJson.Context.String),
            };

            var uploadData = CreateUploadData("profile", "update-marketing-consent", account, token, requestParams);

            return CallApi(uploadData, CancellationToken.None);
        }

        /// <summary>
        /// Sends no parameters and reads the consent reply as a plain string. Like
        /// UpdateMarketingConsent, it accepts no cancellation token and uses
        /// CancellationToken.None.
        /// </summary>
        public Task<string> GetMarketingConsent(string account, string token)
        {
            var uploadData = CreateUploadData("profile", "get-marketing-consent", account, token, null);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.String, CancellationToken.None);
        }

        /// <summary>
        /// Sends the number and secret to auth/verify-number and reads the reply as LoginData,
        /// without account or token.
        /// </summary>
        public Task<LoginData> VerifyNumber(string number, string secret, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(2)
            {
                ["number"] = Stringify(number, BrivoViaJson.Context.String),
                ["secret"] = Stringify(secret, BrivoViaJson.Context.String),
            };

            var uploadData = CreateUploadData("auth", "verify-number", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.LoginData, ct);
        }

        /// <summary>
        /// Awaits CallApi and discards any value it yields; only completion or an exception reaches
        /// the caller.
        /// </summary>
        public async Task Logout(string account, string token, CancellationToken ct)
        {
            var uploadData = CreateUploadData("profile", "sign-out", account, token, null);

            await CallApi(uploadData, ct);
        }

        /// <summary>
        /// Sends profile/refresh-access with no parameters. The account and token are its only
        /// inputs, and the reply is parsed as LoginData.
        /// </summary>
        public Task<LoginData> RefreshToken(string account, string token, CancellationToken ct)
        {
            var uploadData = CreateUploadData("profile", "refresh-access", account, token, null);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.LoginData, ct);
        }

        /// <summary>
        /// Sends auth/reset-password with just the id. ResetPasswordRequest and
        /// ResetPasswordAttempt below use their own separate commands.
        /// </summary>
        public async Task ResetPassword(string id, CancellationToken token)
        {
            var requestParams = new NameValueCollection(1)
            {
                ["id"] = Stringify(id, BrivoViaJson.Context.String),
            };

            var uploadData = CreateUploadData("auth", "reset-password", requestParams);

            await CallApi(uploadData, token);
        }

        /// <summary>
        /// Request a service to reset a password.
        /// </summary>
        /// <param name="id">User's registration email.</param>
        /// <param name="token"></param>
        /// <returns></returns>
        public Task ResetPasswordRequest(string id, CancellationToken token)
        {
            var requestParams = new NameValueCollection(1)
            {
                ["id"] = Stringify(id, BrivoViaJson.Context.String),
            };

            var uploadData = CreateUploadData("auth", "reset-password-request", requestParams);

            return CallApi(uploadData, token);
        }

        /// <summary>
        /// Here token is a string request field, sent with the id and the new password;
        /// cancellation comes from ct instead.
        /// </summary>
        public Task ResetPasswordAttempt(string id, string token, string password, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(3)
            {
                ["id"] = Stringify(id, BrivoViaJson.Context.String),
                ["token"] = Stringify(token, BrivoViaJson.Context.String),
                ["password"] = Stringify(password, BrivoViaJson.Context.String),
            };

            var uploadData = CreateUploadData("auth", "reset-password-attempt", requestParams);

            return CallApi(uploadData, ct);
        }

        /// <summary>
        /// Sends the old and new passwords under the keys "old" and "new" for the signed-in
        /// account.
        /// </summary>
        public async Task ChangePassword(string oldPass, string newPass, string account, string token, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(2)
            {
                ["old"] = Stringify(oldPass, BrivoViaJson.Context.String),
                ["new"] = Stringify(newPass, BrivoViaJson.Context.String),
            };

            var uploadData = CreateUploadData("profile", "change-password", account, token, requestParams);

            await CallApi(uploadData, ct);
        }

        /// <summary>
        /// Like ChangePassword, but sends only the "new" field, with no old password.
        /// </summary>
        public async Task SetPassword(string newPass, string account, string token, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(2)
            {
                ["new"] = Stringify(newPass, BrivoViaJson.Context.String),
            };

            var uploadData = CreateUploadData("profile", "set-password", account, token, requestParams);

            await CallApi(uploadData, ct);
        }

        /// <summary>
        /// Accepts only the facebook and google kinds; any other LoginKind throws
        /// BrivoViaException. Because the method is not async, that exception is thrown at the call
        /// itself rather than stored in the returned task.
        /// </summary>
        public Task<LoginData> SignWithCode(string code, string redirectUri, LoginKind type, CancellationToken ct)
        {
            if (type != LoginKind.facebook && type != LoginKind.google)
            {
                throw new BrivoViaException("Wrong login type.");
            }

            var requestParams = new NameValueCollection(2)
            {
                ["type"] = ((int)type).ToString(),
                ["code"] = Stringify(code, BrivoViaJson.Context.String),
                ["redirect_uri"] = redirectUri,
            };

            var uploadData = CreateUploadData("connect", "connect-by-code", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.LoginData, ct);
        }

        /// <summary>
        /// Connect by code with metadata.
        /// </summary>
        /// <param name="code">Code to login with.</param>
        /// <param name="metadata">Connection metadata.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Login data containing account information.</returns>
        public Task<LoginData> ConnectByCodeWithMetadata(string code, ConnectWithCodeMetadata metadata, CancellationToken ct)
        {
            // The type is fixed to the numeric value of LoginKind.opendocs, and the whole metadata
            // object is serialized under the single "metadata" field.
            var requestParams = new NameValueCollection(2)
            {
                ["type"] = ((int)LoginKind.opendocs).ToString(),
                ["code"] = Stringify(code, BrivoViaJson.Context.String),
                ["metadata"] = Stringify(metadata, BrivoViaJson.Context.ConnectWithCodeMetadata),
            };

            var uploadData = CreateUploadData("connect", "connect-by-code-with-metadata", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.LoginData, ct);
        }

        /// <summary>
        /// Sends one "data" entry with an empty value and reads the reply as a boolean.
        /// </summary>
        public Task<bool> CheckConnectEnabled(CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["data"] = string.Empty;
            var uploadData = CreateUploadData("connect", "check-connect-enabled", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.Boolean, ct);
        }

        /// <summary>
        /// Reuses the connect/check-connect-enabled request but awaits only the response headers.
        /// It returns the "country" header value, and the reply body is not parsed.
        /// </summary>
        public async Task<string> GetCountryCode(CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["data"] = string.Empty;
            var uploadData = CreateUploadData("connect", "check-connect-enabled", requestParams);

            var headers = await GetServerResponseHeadersAsync(uploadData, ct);

            return headers["country"];
        }

        /// <summary>
        /// The exchange code is serialized with the string type info, while account is placed in
        /// the collection as given, without Stringify.
        /// </summary>
        public Task<LoginData> SignInWithExchangeCode(string exchangeCode, string account, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["xchangeCode"] = Stringify(exchangeCode, BrivoViaJson.Context.String);
            requestParams["account"] = account;

            var uploadData = CreateUploadData("auth", "sign-in-by-xchange-code", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.LoginData, ct);
        }

        /// <summary>
        /// Shares its request with FindIdentityInfo through CreateIdentityInfoUploadData; this
        /// method sends it through GetServerResponseAsync.
        /// </summary>
        public Task<IdentityInfo> IdentityInfo(string id, CancellationToken ct)
        {
            var uploadData = CreateIdentityInfoUploadData(id);
            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.IdentityInfo, ct);
        }

        /// <summary>
        /// Sends the same request as IdentityInfo, but through GetOptionalServerResponseAsync
        /// instead.
        /// </summary>
        public Task<IdentityInfo> FindIdentityInfo(string id, CancellationToken ct)
        {
            var uploadData = CreateIdentityInfoUploadData(id);
            return GetOptionalServerResponseAsync(uploadData, BrivoViaJson.Context.IdentityInfo, ct);
        }

        /// <summary>
        /// Signed-in form of the trial check. The overload below sends the same "inapp" field
        /// without account and token.
        /// </summary>
        public Task<bool> IsTrialConsumed(string account, string inApp, string token, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(1)
            {
                ["inapp"] = Stringify(inApp, BrivoViaJson.Context.String),
            };
            var uploadData = CreateUploadData("subscriptions", "is-trial-consumed", account, token, requestParams);
            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.Boolean, ct);
        }

        public Task<bool> IsTrialConsumed(string inApp, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(1)
            {
                ["inapp"] = Stringify(inApp, BrivoViaJson.Context.String),
            };
            var uploadData = CreateUploadData("subscriptions", "is-trial-consumed", requestParams);
            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.Boolean, ct);
        }

        /// <summary>
        /// Wraps the feature list and optional sub-keys in one ExtendedFeaturesRequest via
        /// GetExtendedFeaturesParams. productFeatures must not be null, because that helper turns
        /// it into an array.
        /// </summary>
        public Task<ExtendedFeaturesResult> GetExtendedFeatures(IEnumerable<string> productFeatures, string[] subKeys, CancellationToken ct)
        {
            var requestParams = GetExtendedFeaturesParams(productFeatures, subKeys);

            var uploadData = CreateUploadData(PaymentsPath, "get-extended-features", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.ExtendedFeaturesResult, ct);
        }

        /// <summary>
        /// Convenience overload that passes null sub-keys to the anonymous form.
        /// </summary>
        public Task<ExtendedFeaturesResult> GetExtendedFeatures(IEnumerable<string> productFeatures, CancellationToken ct) =>
            GetExtendedFeatures(productFeatures, null, ct);

        /// <summary>
        /// Signed-in convenience overload that also passes null sub-keys.
        /// </summary>
        public Task<ExtendedFeaturesResult> GetExtendedFeatures(string account, string token, IEnumerable<string> productFeatures, CancellationToken ct) =>
            GetExtendedFeatures(account, token, productFeatures, null, ct);

        public Task<ExtendedFeaturesResult> GetExtendedFeatures(string account, string token, IEnumerable<string> productFeatures, string[] subKeys, CancellationToken ct)
        {
            var requestParams = GetExtendedFeaturesParams(productFeatures, subKeys);

            var uploadData = CreateUploadData(PaymentsPath, "get-extended-features", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.ExtendedFeaturesResult, ct);
        }

        /// <summary>
        /// Gets features in the given In-app.
        /// </summary>
        public Task<FeaturesResult> GetFeaturesInapp(string inappId, CancellationToken ct)
        {
            // Sends the in-app id under "inappid" to payments/get-features-inapp, without account
            // or token.
            var requestParams = new NameValueCollection();
            requestParams["inappid"] = Stringify(inappId, BrivoViaJson.Context.String);
            var uploadData = CreateUploadData(PaymentsPath, "get-features-inapp", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FeaturesResult, ct);
        }

        /// <summary>
        /// Lists channel product activations for the signed-in account. The overload below sends
        /// the same command with no account and no parameters.
        /// </summary>
        public Task<List<ChannelProductActivation>> GetChannelProducts(string account, string token, CancellationToken ct)
        {
            var uploadData = CreateUploadData(PaymentsPath, "get-channel-products", account, token, null);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.ListChannelProductActivation, ct);
        }

        public Task<List<ChannelProductActivation>> GetChannelProducts(CancellationToken ct)
        {
            var uploadData = CreateUploadData(PaymentsPath, "get-channel-products", null);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.ListChannelProductActivation, ct);
        }

        /// <summary>
        /// Asks profile/issue-xchange-code for a code tied to the application named by forApp, and
        /// returns the reply as a string.
        /// </summary>
        public async Task<string> GetExchangeCode(string account, string token, string forApp, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(1)
            {
                ["application"] = Stringify(forApp, BrivoViaJson.Context.String),
            };
            var uploadData = CreateUploadData("profile", "issue-xchange-code", account, token, requestParams);
            return await GetServerResponseAsync(uploadData, BrivoViaJson.Context.String, ct);
        }

        /// <summary>
        /// Both typed overloads funnel into SaveDeviceInfoCore, each passing the JsonTypeInfo that
        /// matches its payload type.
        /// </summary>
        public Task SaveDeviceInfo(DeviceInfoPayload info, CancellationToken ct) => 
            SaveDeviceInfoCore(info, BrivoViaJson.Context.DeviceInfoPayload, ct);

        public Task SaveDeviceInfo(FirebaseTokenPayload info, CancellationToken ct) => 
            SaveDeviceInfoCore(info, BrivoViaJson.Context.FirebaseTokenPayload, ct);
        
        /// <summary>
        /// Lists one page of a folder. rootKey and rootAccount form the FileId, desiredSize and
        /// nextCursor form the ListOptions, and the reply is a Pager of FileResult.
        /// </summary>
        public Task<Pager<FileResult>> FilesList(
            string account,
            string token,
            string rootAccount, string rootKey,
            int desiredSize, string nextCursor,
            CancellationToken ct)
        {
            // CreateFileId takes the key first and the account second, the reverse of this
            // method's parameter order.
            var root = CreateFileId(rootKey, rootAccount);
            var options = CreateListOptions(desiredSize, nextCursor);

            var requestParams = new NameValueCollection();
            requestParams["root"] = Stringify(root, BrivoViaJson.Context.FileId);
            requestParams["options"] = Stringify(options, BrivoViaJson.Context.ListOptions);

            var uploadData = CreateUploadData("files", "list", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.PagerFileResult, ct);
        }

        /// <summary>
        /// The caller builds the whole ListSharedFilesRequest; this method only serializes it under
        /// "request".
        /// </summary>
        public Task<Pager<SharedFileResult>> FilesListSharedWithMe(string account, string token, ListSharedFilesRequest request,
            CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["request"] = Stringify(request, BrivoViaJson.Context.ListSharedFilesRequest);

            var uploadData = CreateUploadData("files", "list-shared-with-me", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.PagerSharedFileResult, ct);
        }
        
        /// <summary>
        /// Same request shape as FilesListSharedWithMe, sent to the recursive command.
        /// </summary>
        public Task<Pager<SharedFileResult>> FilesListSharedWithMeRecursive(string account, string token, ListSharedFilesRequest request,
            CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["request"] = Stringify(request, BrivoViaJson.Context.ListSharedFilesRequest);

            var uploadData = CreateUploadData("files", "list-shared-with-me-recursive", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.PagerSharedFileResult, ct);
        }

        /// <summary>
        /// Signed-in details lookup for a file identified by its owner account and key. The
        /// overload below sends the same id without the caller's account and token.
        /// </summary>
        public Task<FileDetails> FileDetails(string account, string token, string fileAccount, string fileKey, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();

            var fileId = CreateFileId(fileKey, fileAccount);

            requestParams["id"] = Stringify(fileId, BrivoViaJson.Context.FileId);

            var uploadData = CreateUploadData("files", "details", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileDetails, ct);
        }

        public Task<FileDetails> FileDetails(string fileAccount, string fileKey, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();

            var fileId = CreateFileId(fileKey, fileAccount);

            requestParams["id"] = Stringify(fileId, BrivoViaJson.Context.FileId);

            var uploadData = CreateUploadData("files", "details", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileDetails, ct);
        }

        /// <summary>
        /// Delegates to RetrieveDownloadUrlAndRevision, using the inherited FileStreamType as the
        /// stream type.
        /// </summary>
        public Task<UrlAndRevision> UrlAndRevision(string account, string token, FileId id, string revision, CancellationToken ct)
        {
            return RetrieveDownloadUrlAndRevision(
                account, token, id, revision, FileStreamType, ct);
        }

        /// <summary>
        /// Important: the flow is mkdir => url => upload to to the url => close stream; so in the collaboration request
        /// from upload, there will be no dir and blob key. So the background thread has to periodically request for
        /// these shortly after CreateStreamVersion() finishes
        /// </summary>
        public Task<UrlRevisionAndSession> UrlRevisionAndSession(
            string account, string token, FileId id, string expectedFileRevision, CancellationToken ct,
            int maxCollabModelVersion,
            CollaborationMode collaborationMode)
        {
            // The request reads the current time when it is built, so each call sends a new
            // timestamp together with the expected revision.
            var request = CreateOpenForCollaborationRequest(id, collaborationMode, expectedFileRevision, maxCollabModelVersion);

            var requestParams = new NameValueCollection();
            requestParams["request"] = Stringify(request, BrivoViaJson.Context.OpenForCollaborationRequest);

            // Sends collaboration/open. The reply is parsed as UrlRevisionAndSession, so the URL,
            // revision and session come back in one object.
            var uploadData = CreateUploadData("collaboration", "open", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.UrlRevisionAndSession, ct);
        }
        
        /// <summary>
        /// Important: the flow is mkdir => url => upload to to the url => close stream; so in the collaboration request
        /// from upload, there will be no dir and blob key. So the background thread has to periodically request for
        /// these shortly after CreateStreamVersion() finishes
        /// </summary>
        public Task<UrlRevisionAndSession> UrlRevisionAndSession(
            FileId id, string expectedFileRevision, CancellationToken ct,
            int maxCollabModelVersion,
            CollaborationMode collaborationMode)
        {
            var request = CreateOpenForCollaborationRequest(id, collaborationMode, expectedFileRevision, maxCollabModelVersion);

            var requestParams = new NameValueCollection();
            requestParams["request"] = Stringify(request, BrivoViaJson.Context.OpenForCollaborationRequest);

            // Same request as the signed-in overload above, sent without account and token.
            var uploadData = CreateUploadData("collaboration", "open", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.UrlRevisionAndSession, ct);
        }

        /// <summary>
        /// Builds the same parameters as RetrieveDownloadUrlAndRevision, including the one-day
        /// expiry, but sends them without account and token.
        /// </summary>
        public Task<UrlAndRevision> UrlAndRevision(FileId id, string revision, CancellationToken ct)
        {
            var requestParams = CreateDownloadUrlParams(
                id, revision, FileStreamType);

            var uploadData = CreateUploadData("files", "url-and-revision", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.UrlAndRevision, ct);
        }

        /// <summary>
        /// The stream request and the session string are serialized as two separate fields of one
        /// files/stream-create-version call.
        /// </summary>
        public Task<FileStreamCreateResult> CreateStreamVersion(string account, string token, FileStreamRequest request, string session,
            CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["request"] = Stringify(request, BrivoViaJson.Context.FileStreamRequest);
            requestParams["session"] = Stringify(session, BrivoViaJson.Context.String);

            var uploadData = CreateUploadData("files", "stream-create-version", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileStreamCreateResult, ct);
        }

        /// <summary>
        /// Commits with the inherited FileStreamType through CommitStream.
        /// </summary>
        public Task<FileResult> CommitFileStream(string account, string token,
            string fileAccount, string fileKey, string revision,
            CancellationToken ct)
        {
            return CommitStream(account, token, fileAccount, fileKey, revision, FileStreamType, ct);
        }
        
        /// <summary>
        /// Creates a folder under parentId in the caller's own account. folderName must not be
        /// null. A name without a trailing slash gets one, so "Reports" becomes "Reports/" while
        /// "Reports/" is sent unchanged.
        /// </summary>
        public Task<FileResult> Mkdir(string account, string token, string parentId, string folderName, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();

            if (!folderName.EndsWith("/"))
            {
                folderName += "/";
            }

            // The parent FileId uses the caller's account as owner, so this overload can only
            // address parents in that account.
            var parent = CreateFileId(parentId, account);

            requestParams["parent"] = Stringify(parent, BrivoViaJson.Context.FileId);
            requestParams["name"] = Stringify(folderName, BrivoViaJson.Context.String);

            var uploadData = CreateUploadData("files", "mkdir", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileResult, ct);
        }

        /// <summary>
        /// The FileId is built with the caller's account as owner, and the reply is read as a
        /// boolean.
        /// </summary>
        public Task<bool> Delete(string account, string token, string fileId, CancellationToken ct)
        {
            var id = CreateFileId(fileId, account);
            var requestParams = new NameValueCollection();
            requestParams["id"] = Stringify(id, BrivoViaJson.Context.FileId);
            var uploadData = CreateUploadData("files", "delete", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.Boolean, ct);
        }

        /// <summary>
        /// Returns a plain Task even though the reply is parsed as a boolean, so callers cannot
        /// read that value. The id is built with the caller's account.
        /// </summary>
        public Task Rename(string account, string token, string fileOrFolderId, string newName, CancellationToken ct)
        {
            var id = CreateFileId(fileOrFolderId, account);
            var requestParams = new NameValueCollection();
            requestParams["id"] = Stringify(id, BrivoViaJson.Context.FileId);
            requestParams["new-name"] = Stringify(newName, BrivoViaJson.Context.String);
            var uploadData = CreateUploadData("files", "rename", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.Boolean, ct);
        }

        /// <summary>
        /// Reads one page of bin entries whose keys start with keyPrefix. limit defaults to 1000,
        /// and cursor selects the page.
        /// </summary>
        public Task<BinPagedResult?> StorageBinGetAll(
                string account, string token,
                string keyPrefix, string cursor,
                CancellationToken ct,
                int limit = 1000)
        {
            var requestParams = new NameValueCollection(3);
            requestParams["key-prefix"] = Stringify(keyPrefix, BrivoViaJson.Context.String);
            requestParams["limit"] = Stringify(limit, BrivoViaJson.Context.Int32);
            requestParams["cursor"] = Stringify(cursor, BrivoViaJson.Context.String);
            var uploadData = CreateUploadData("storage", "bin-get-all", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.BinPagedResult, ct);
        }

        /// <summary>
        /// Same parameters as StorageBinGetAll, sent to storage/bin-list; both return a
        /// BinPagedResult.
        /// </summary>
        public Task<BinPagedResult?> StorageBinList(
                string account, string token,
                string keyPrefix, string cursor,
                CancellationToken ct,
                int limit = 1000)
        {
            var requestParams = new NameValueCollection(3);
            requestParams["key-prefix"] = Stringify(keyPrefix, BrivoViaJson.Context.String);
            requestParams["limit"] = Stringify(limit, BrivoViaJson.Context.Int32);
            requestParams["cursor"] = Stringify(cursor, BrivoViaJson.Context.String);
            var uploadData = CreateUploadData("storage", "bin-list", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.BinPagedResult, ct);
        }

        /// <summary>
        /// Fetches the blobs for an explicit key list, which is serialized as one array under
        /// "keys".
        /// </summary>
        public Task<List<Blob>?> StorageBinGetKeys(string account, string token, List<string> keys, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(1);
            requestParams["keys"] = Stringify(keys, BrivoViaJson.Context.ListString);
            var uploadData = CreateUploadData("storage", "bin-get-keys", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.ListBlob, ct);
        }

        /// <summary>
        /// lastKnownTimestamp is nullable here and serialized with the nullable Int64 type info, so
        /// the caller may leave it null.
        /// </summary>
        public Task<BinUpdateResult?> StorageBinPut(
                string account, string token,
                string key, string value, long? lastKnownTimestamp,
                CancellationToken ct)
        {
            var requestParams = new NameValueCollection(3);
            requestParams["key"] = Stringify(key, BrivoViaJson.Context.String);
            requestParams["value"] = Stringify(value, BrivoViaJson.Context.String);
            requestParams["last-known-timestamp"] = Stringify(lastKnownTimestamp, BrivoViaJson.Context.NullableInt64);
            var uploadData = CreateUploadData("storage", "bin-put", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.BinUpdateResult, ct);
        }

        /// <summary>
        /// Unlike StorageBinPut, a delete requires a concrete, non-nullable lastKnownTimestamp.
        /// </summary>
        public Task<BinUpdateResult?> StorageBinDelete(
                string account, string token,
                string key, long lastKnownTimestamp,
                CancellationToken ct)
        {
            var requestParams = new NameValueCollection(3);
            requestParams["key"] = Stringify(key, BrivoViaJson.Context.String);
            requestParams["last-known-timestamp"] = Stringify(lastKnownTimestamp, BrivoViaJson.Context.Int64);
            var uploadData = CreateUploadData("storage", "bin-delete", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.BinUpdateResult, ct);
        }

        /// <summary>
        /// groups is copied to a list before serialization. A null sequence stays null through the
        /// null-conditional operator instead of throwing here.
        /// </summary>
        public Task<IEnumerable<Promotions.PromotionData>> PollMessagesMultiGroups(IEnumerable<string> groups, int limit, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(2);
            requestParams["group"] = Stringify(groups?.ToList(), BrivoViaJson.Context.ListString);
            requestParams["limit"] = Stringify(limit, BrivoViaJson.Context.Int32);
            
            var uploadData = CreateUploadData("applications", "poll-messages-multi-groups", requestParams);
            
            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.IEnumerablePromotionData, ct);
        }

        /// <summary>
        /// Signed-in form. The overload below sends the same request without account and token.
        /// </summary>
        public Task<CreateSubscriptionWithKeyResult> CreateSubscriptionWithKeyRequest(
            string account,
            string token,
            SubscriptionWithKeyRequest request,
            CancellationToken ct)
        {
            var requestParams = new NameValueCollection(1);
            requestParams["request"] = Stringify(request, BrivoViaJson.Context.SubscriptionWithKeyRequest);
            var uploadData = CreateUploadData("subscriptions", "create-subscription-with-key-request", account, token, requestParams);
            
            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.CreateSubscriptionWithKeyResult, ct);
        }

        public Task<CreateSubscriptionWithKeyResult> CreateSubscriptionWithKeyRequest(
            SubscriptionWithKeyRequest request,
            CancellationToken ct)
        {
            var requestParams = new NameValueCollection(1);
            requestParams["request"] = Stringify(request, BrivoViaJson.Context.SubscriptionWithKeyRequest);
            var uploadData = CreateUploadData("subscriptions", "create-subscription-with-key-request", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.CreateSubscriptionWithKeyResult, ct);
        }

        /// <summary>
        /// Request a service to resend validation email
        /// </summary>
        /// <param name="id">User email</param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task ResendValidation(string id, CancellationToken token)
        {
            var reqParams = new NameValueCollection(1)
            {
                ["id"] = Stringify(id, BrivoViaJson.Context.String),
            };

            // Sends auth/resend-validation. The after-reset variant below differs only in its
            // command.
            var uploadData = CreateUploadData("auth", "resend-validation", reqParams);

            await CallApi(uploadData, token);
        }

        /// <summary>
        /// Request a service to resend validation email after reset
        /// </summary>
        /// <param name="id">User email</param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task ResendValidationAfterReset(string id, CancellationToken token)
        {
            var reqParams = new NameValueCollection(1)
            {
                ["id"] = Stringify(id, BrivoViaJson.Context.String),
            };

            var uploadData = CreateUploadData("auth", "resend-validation-after-reset", reqParams);

            await CallApi(uploadData, token);
        }

        /// <summary>
        /// The picture must already be Base64 text. It is sent with its content type, and the reply
        /// is read as a Profile.
        /// </summary>
        public Task<Profile> SaveProfilePicture(string account, string token, string base64EncodedPicture, string contentType, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["picture"] = Stringify(base64EncodedPicture, BrivoViaJson.Context.String);
            requestParams["contentType"] = Stringify(contentType, BrivoViaJson.Context.String);
            var uploadData = CreateUploadData("profile", "save-profile-picture", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.Profile, ct);
        }

        /// <summary>
        /// The whole dictionary is serialized as one object under "meta", and no typed reply is
        /// read.
        /// </summary>
        public Task SaveMeta(string account, string token, Dictionary<string, string> meta, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["meta"] = Stringify(meta, BrivoViaJson.Context.DictionaryStringString);
            var uploadData = CreateUploadData("profile", "save-meta", account, token, requestParams);

            return CallApi(uploadData, ct);
        }

        /// <summary>
        /// The result of CallApi is cast with the as operator, so the method returns null whenever
        /// that result is not a string.
        /// </summary>
        public async Task<string> SharePubliclyWithAccess(string account, string token, FileId fileId, ShareAccess access, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["access"] = Stringify(access, BrivoViaJson.Context.ShareAccess);
            requestParams["id"] = Stringify(fileId, BrivoViaJson.Context.FileId);
            var uploadData = CreateUploadData("files", "share-publicly-with-access", account, token, requestParams);

            return await CallApi(uploadData, ct) as string;
        }

        /// <summary>
        /// Both SavePayment overloads also send "nozip" as a serialized true next to the payment.
        /// </summary>
        public Task<Data.SavePayment.SavePaymentResult> SavePayment(string account, string token, Data.SavePayment.Payment payment, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["nozip"] = Stringify(true, BrivoViaJson.Context.Boolean);
            requestParams["payment"] = Stringify(payment, BrivoViaJson.Context.Payment);
            var uploadData = CreateUploadData(PaymentsPath, "save-payment", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.SavePaymentResult, ct);
        }

        public Task<Data.SavePayment.SavePaymentResult> SavePayment(Data.SavePayment.Payment payment, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["nozip"] = Stringify(true, BrivoViaJson.Context.Boolean);
            requestParams["payment"] = Stringify(payment, BrivoViaJson.Context.Payment);
            var uploadData = CreateUploadData(PaymentsPath, "save-payment", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.SavePaymentResult, ct);
        }

        /// <summary>
        /// Sends the payload to applications/get-azure-ad-access-token without account and token,
        /// and returns the reply text.
        /// </summary>
        public Task<string> GetAzureAdAccessToken(AzureTokenPayload payload, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["payload"] = Stringify(payload, BrivoViaJson.Context.AzureTokenPayload);
            var uploadData = CreateUploadData("applications", "get-azure-ad-access-token", requestParams);
            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.String, ct);
        }

        /// <summary>
        /// Pages through the revisions of one file using the given ListOptions.
        /// </summary>
        public Task<Pager<FileVersion>> ListRevisions(string account, string token,
            FileId fileId, ListOptions options, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["id"] = Stringify(fileId, BrivoViaJson.Context.FileId);
            requestParams["options"] = Stringify(options, BrivoViaJson.Context.ListOptions);
            var uploadData = CreateUploadData("files", "list-revisions", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.PagerFileVersion, ct);
        }

        /// <summary>
        /// Restores the named revision of the file and returns the reply as a FileResult.
        /// </summary>
        public Task<FileResult> RestoreRevision(string account, string token,
            FileId fileId, string revisionId, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["id"] = Stringify(fileId, BrivoViaJson.Context.FileId);
            requestParams["revision"] = Stringify(revisionId, BrivoViaJson.Context.String);
            var uploadData = CreateUploadData("files", "restore-revision", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileResult, ct);
        }

        /// <summary>
        /// Sends files/list-dirs with the same root and options shape that ListRecursive uses.
        /// </summary>
        public Task<Pager<FileResult>> ListDirectories(string account, string token,
            FileId root, ListOptions options, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["root"] = Stringify(root, BrivoViaJson.Context.FileId);
            requestParams["options"] = Stringify(options, BrivoViaJson.Context.ListOptions);
            var uploadData = CreateUploadData("files", "list-dirs", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.PagerFileResult, ct);
        }

        public Task<Pager<FileResult>> ListRecursive(string account, string token, FileId root, ListOptions options,
            CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["root"] = Stringify(root, BrivoViaJson.Context.FileId);
            requestParams["options"] = Stringify(options, BrivoViaJson.Context.ListOptions);
            var uploadData = CreateUploadData("files", "list-recursive", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.PagerFileResult, ct);
        }
        
        /// <summary>
        /// Plain move. MoveToAdvanced below adds a DeduplicateStrategy and sends move-to-adv
        /// instead.
        /// </summary>
        public Task<FileResult> MoveTo(string account, string token, FileId source, FileId destination,
            CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["src"] = Stringify(source, BrivoViaJson.Context.FileId);
            requestParams["dst"] = Stringify(destination, BrivoViaJson.Context.FileId);
            var uploadData = CreateUploadData("files", "move-to", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileResult, ct);
        }

        public Task<FileResult> MoveToAdvanced(string account, string token, FileId source, FileId destination,
            DeduplicateStrategy strategy, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["src"] = Stringify(source, BrivoViaJson.Context.FileId);
            requestParams["dst"] = Stringify(destination, BrivoViaJson.Context.FileId);
            requestParams["strategy"] = Stringify(strategy, BrivoViaJson.Context.DeduplicateStrategy);
            var uploadData = CreateUploadData("files", "move-to-adv", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileResult, ct);
        }

        /// <summary>
        /// Creates a small file from inline string content in a single call, without the
        /// CreateStreamVersion and CommitFileStream sequence.
        /// </summary>
        public Task<FileResult> QuickFile(string account, string token, FileId parent, string name, string contentType, string content,
            CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["parent"] = Stringify(parent, BrivoViaJson.Context.FileId);
            requestParams["name"] = Stringify(name, BrivoViaJson.Context.String);
            requestParams["content-type"] = Stringify(contentType, BrivoViaJson.Context.String);
            requestParams["content"] = Stringify(content, BrivoViaJson.Context.String);

            var uploadData = CreateUploadData("files", "quick-file", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileResult, ct);
        }

        /// <summary>
        /// Reads the content of a file back as a single string.
        /// </summary>
        public Task<string> QuickFileRead(string account, string token, FileId fileId, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["id"] = Stringify(fileId, BrivoViaJson.Context.FileId);

            var uploadData = CreateUploadData("files", "quick-file-read", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.String, ct);
        }
        /// <summary>
        /// Sends an empty collection rather than null.
        /// </summary>
        public Task<StorageResult> Storage(string account, string token, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();

            var uploadData = CreateUploadData("files", "storage", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.StorageResult, ct);
        }

        /// <summary>
        /// Copies src to dst through files-copy-now, and strategy is serialized alongside them.
        /// </summary>
        public Task<FileResult> CopyNow(string account, string token, FileId src, FileId dst, DeduplicateStrategy strategy, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["src"] = Stringify(src, BrivoViaJson.Context.FileId);
            requestParams["dst"] = Stringify(dst, BrivoViaJson.Context.FileId);
            requestParams["strategy"] = Stringify(strategy, BrivoViaJson.Context.DeduplicateStrategy);
            var uploadData = CreateUploadData("files", "files-copy-now", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileResult, ct);
        }

        /// <summary>
        /// Looks up an entry by name under parentId and returns it as a FileResult.
        /// </summary>
        public Task<FileResult> Find(string account, string token, FileId parentId, string name, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["parent"] = Stringify(parentId, BrivoViaJson.Context.FileId);
            requestParams["name"] = Stringify(name, BrivoViaJson.Context.String);

            var uploadData = CreateUploadData("files", "find", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileResult, ct);
        }

        /// <summary>
        /// The files-sync calls from here on wrap each reply in FileSyncResult&lt;T&gt;. Most of
        /// them send a single request object built with CreateSingleParamNameValueCollection.
        /// </summary>
        public Task<Data.SyncFiles.FileSyncResult<UrlAndRevisionResult>> UrlAndRevisionAdvanced(string account, string token, Data.SyncFiles.UrlAndRevisionAdvRequest request, CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("url-request", request, BrivoViaJson.Context.UrlAndRevisionAdvRequest);
            var uploadData = CreateUploadData("files-sync", "url-and-revision-adv", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileSyncResultUrlAndRevisionResult, ct);
        }

        
        /// <summary>
        /// Sync variant of ListRecursive: same root and options, but under the files-sync path.
        /// </summary>
        public Task<Data.SyncFiles.FileSyncResult<Pager<FileResult>>> ListSyncRecursive(string account, string token, FileId root, ListOptions options,
            CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["root"] = Stringify(root, BrivoViaJson.Context.FileId);
            requestParams["options"] = Stringify(options, BrivoViaJson.Context.ListOptions);
            var uploadData = CreateUploadData("files-sync", "list-recursive", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileSyncResultPagerFileResult, ct);
        }


        /// <summary>
        /// Lists with options only, with no root folder.
        /// </summary>
        public Task<Data.SyncFiles.FileSyncResult<Pager<FileResult>>> ListAll(string account, string token, ListOptions options, 
            CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["options"] = Stringify(options, BrivoViaJson.Context.ListOptions);
            var uploadData = CreateUploadData("files-sync", "list-all", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileSyncResultPagerFileResult, ct);
        }

        /// <summary>
        /// Same parameters as ListAll, sent to list-all-calc-hashes.
        /// </summary>
        public Task<Data.SyncFiles.FileSyncResult<Pager<FileResult>>> ListAllCalcHashes(string account, string token, ListOptions options,
            CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["options"] = Stringify(options, BrivoViaJson.Context.ListOptions);
            var uploadData = CreateUploadData("files-sync", "list-all-calc-hashes", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileSyncResultPagerFileResult, ct);
        }

        /// <summary>
        /// Sync counterpart of CreateStreamVersion; the whole request travels as one serialized
        /// object.
        /// </summary>
        public Task<Data.SyncFiles.FileSyncResult<FileStreamCreateResult>> CreateStream(string account, string token, Data.SyncFiles.StreamCreateSyncRequest request, CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("stream-create-request", request, BrivoViaJson.Context.StreamCreateSyncRequest);
            var uploadData = CreateUploadData("files-sync", "stream-create", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileSyncResultFileStreamCreateResult, ct);
        }

        /// <summary>
        /// Overloads CommitFileStream by parameter types. This one commits through
        /// files-sync/stream-commit with a StreamCommitRequest.
        /// </summary>
        public Task<Data.SyncFiles.FileSyncResult<FileResult>> CommitFileStream(string account, string token, Data.SyncFiles.StreamCommitRequest request, CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("stream-commit-request", request, BrivoViaJson.Context.StreamCommitRequest);
            var uploadData = CreateUploadData("files-sync", "stream-commit", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileSyncResultFileResult, ct);
        }

        public Task<Data.SyncFiles.FileSyncResult<FileResult>> Mkdir(string account, string token, Data.SyncFiles.MkDirRequest request, CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("mkdir-request", request, BrivoViaJson.Context.MkDirRequest);
            var uploadData = CreateUploadData("files-sync", "mkdir", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileSyncResultFileResult, ct);
        }

        /// <summary>
        /// The id array is serialized as one array under "ids", and the reply holds an array of
        /// FileDetails.
        /// </summary>
        public Task<Data.SyncFiles.FileSyncResult<FileDetails[]>> MultiFileDetails(string account, string token, FileId[] ids,
            CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("ids", ids, BrivoViaJson.Context.FileIdArray);
            var uploadData = CreateUploadData("files-sync", "multi-details", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileSyncResultFileDetailsArray, ct);
        }

        public Task<Data.SyncFiles.FileSyncResult<FileResult>> Rename(string account, string token, Data.SyncFiles.FileRenameRequest request,
            CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("file-rename-request", request, BrivoViaJson.Context.FileRenameRequest);
            var uploadData = CreateUploadData("files-sync", "rename", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileSyncResultFileResult, ct);
        }

        public Task<Data.SyncFiles.FileSyncResult<FileResult>> MoveTo(string account, string token, Data.SyncFiles.MoveToRequest request,
            CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("move-to-request", request, BrivoViaJson.Context.MoveToRequest);
            var uploadData = CreateUploadData("files-sync", "move-to", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileSyncResultFileResult, ct);
        }

        public Task<Data.SyncFiles.FileSyncResult<FileResult>> Copy(string account, string token, Data.SyncFiles.CopyRequest request, CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("copy-request", request, BrivoViaJson.Context.CopyRequest);
            var uploadData = CreateUploadData("files-sync", "copy-file", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileSyncResultFileResult, ct);
        }

        public Task<Data.SyncFiles.FileSyncResult<FileResult>> QuickFile(string account, string token, Data.SyncFiles.QuickFileRequest request,
            CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("quick-file-request", request, BrivoViaJson.Context.QuickFileRequest);
            var uploadData = CreateUploadData("files-sync", "quick-file", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileSyncResultFileResult, ct);
        }

        /// <summary>
        /// Delete and DeleteToBin share FilesSyncDeleteCore and differ only in the command name
        /// they pass.
        /// </summary>
        public Task<Data.SyncFiles.FileSyncResult<bool>> Delete(string account, string token, Data.SyncFiles.FileDeleteRequest request, CancellationToken ct) => 
            FilesSyncDeleteCore(account, token, "delete", request, ct);

        public Task<Data.SyncFiles.FileSyncResult<bool>> DeleteToBin(string account, string token, Data.SyncFiles.FileDeleteRequest request,
            CancellationToken ct) => FilesSyncDeleteCore(account, token, "delete-to-bin", request, ct);

        /// <summary>
        /// Sends no parameters and returns the count as a 64-bit integer.
        /// </summary>
        public Task<long> WriteOpsCount(string account, string token, CancellationToken ct)
        {
            var uploadData = CreateUploadData("files-sync", "write-ops-count", account, token, null);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.Int64, ct);
        }

        /// <summary>
        /// Checks an activation key without account or token.
        /// </summary>
        public Task<KeyValidationResponse> ValidateKey(string activationKey, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(1);
            requestParams["key"] = Stringify(activationKey, BrivoViaJson.Context.String);
            var uploadData = CreateUploadData("subscriptions", "validate-key", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.KeyValidationResponse, ct);
        }
        /// <summary>
        /// Each subscription info is converted to a string dictionary before serialization, and
        /// days is sent as an Int32 under "num-days".
        /// </summary>
        public Task<ExtendSubscriptionResult> ExtendMicrosoftSubscription(
            string account,
            string token,
            MicrosoftStoreSubscriptionInfo subscriptionToCancel,
            MicrosoftStoreSubscriptionInfo subscriptionToExtend,
            int days,
            CancellationToken ct)
        {
            var requestParams = new NameValueCollection(3);
            requestParams["subscription-to-cancel"] = Stringify(subscriptionToCancel.ToDictionary(), BrivoViaJson.Context.DictionaryStringString);
            requestParams["subscription-to-extend"] = Stringify(subscriptionToExtend.ToDictionary(), BrivoViaJson.Context.DictionaryStringString);
            requestParams["num-days"] = Stringify(days, BrivoViaJson.Context.Int32);

            var uploadData = CreateUploadData(PaymentsPath, "extend-microsoft-subscription", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.ExtendSubscriptionResult, ct);
        }

        /// <summary>
        /// CheckLoggedInAndThrow runs before any request is built. Since the method is not async,
        /// an exception from it reaches the caller directly instead of through the task.
        /// </summary>
        public Task<LoginData> SignInByToken(string accountId, string token, CancellationToken ct)
        {
            CheckLoggedInAndThrow(accountId, token);

            var requestParams = new NameValueCollection(2)
            {
                ["id"] = Stringify(accountId, BrivoViaJson.Context.String),
                ["token"] = Stringify(token, BrivoViaJson.Context.String),
            };
            var uploadData = CreateUploadData("auth", "sign-in-by-token", requestParams);
            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.LoginData, ct);
        }
        /// <summary>
        /// Pages through recent files filtered by category.
        /// </summary>
        public Task<Pager<RecentFileResult>> ListRecents(string account, string token, string category,
            ListOptions options, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["category"] = Stringify(category, BrivoViaJson.Context.String);
            requestParams["options"] = Stringify(options, BrivoViaJson.Context.ListOptions);
            var uploadData = CreateUploadData("files", "list-recents", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.PagerRecentFileResult, ct);
        }

        /// <summary>
        /// The category travels inside a metadata dictionary under "file-category", whereas
        /// RemoveRecent sends it as its own "category" field.
        /// </summary>
        public Task MakeRecent(string account, string token, FileId fileId, string category, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            var metadata = new Dictionary<string, string>
            {
                {"file-category", category}
            };
            requestParams["id"] = Stringify(fileId, BrivoViaJson.Context.FileId);
            requestParams["metadata"] = Stringify(metadata, BrivoViaJson.Context.DictionaryStringString);
            var uploadData = CreateUploadData("files", "make-recent", account, token, requestParams);

            return CallApi(uploadData, ct);
        }

        public Task RemoveRecent(string account, string token, FileId fileId, string category, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["id"] = Stringify(fileId, BrivoViaJson.Context.FileId);
            requestParams["category"] = Stringify(category, BrivoViaJson.Context.String);

            var uploadData = CreateUploadData("files", "remove-recent", account, token, requestParams);

            return CallApi(uploadData, ct);
        }

        /// <summary>
        /// The favorite flag is sent as a serialized boolean, and the reply is read as a
        /// MakeFavoriteResult.
        /// </summary>
        public Task<MakeFavoriteResult> MakeFavorite(string account, string token, FileId fileId, bool favorite,
            CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["id"] = Stringify(fileId, BrivoViaJson.Context.FileId);
            requestParams["favorite"] = Stringify(favorite, BrivoViaJson.Context.Boolean);

            var uploadData = CreateUploadData("files", "make-favorite", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.MakeFavoriteResult, ct);
        }

        /// <summary>
        /// Builds a fixed search: files only, sorted descending by favorite, and limited to
        /// filterSuffixes. options supplies the paging, and lastUpdate may be null.
        /// </summary>
        public Task<ChangedListPager<FavoriteFileResult>> ListFavorites(string account, string token,
            ListOptions options, List<string> filterSuffixes, long? lastUpdate, CancellationToken ct)
        {
            var request = new FlatSearchRequest
            {
                DirsOrFiles = DirsOrFiles.FilesOnly,
                Options = options,
                SortOrder = new SortOrder
                {
                    Direction = SortDirection.Desc,
                    Sort = SortNames.Favorite
                },
                Filter = new Filter
                {
                    Suffixes = filterSuffixes
                }
            };

            var requestParams = new NameValueCollection();
            requestParams["request"] = Stringify(request, BrivoViaJson.Context.FlatSearchRequest);
            requestParams["last-update"] = Stringify(lastUpdate, BrivoViaJson.Context.NullableInt64);

            var uploadData = CreateUploadData("files", "list-favorites", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.ChangedListPagerFavoriteFileResult, ct);
        }

        /// <summary>
        /// Reports an installation id with a free-form string dictionary, without account or token.
        /// </summary>
        public Task ClientInstalled(string installationId, Dictionary<string, string> payload, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["installation-id"] = Stringify(installationId, BrivoViaJson.Context.String);
            requestParams["payload"] = Stringify(payload, BrivoViaJson.Context.DictionaryStringString);

            var uploadData = CreateUploadData("applications", "client-installed", requestParams);

            return CallApi(uploadData, ct);
        }

        /// <summary>
        /// Sends one empty "data" entry, as CheckConnectEnabled does, and reads the reply as a
        /// boolean.
        /// </summary>
        public Task<bool> FilesBinPurge(string account, string token, CancellationToken ct)
        {
            var requestParams = new NameValueCollection { ["data"] = string.Empty };
            var uploadData = CreateUploadData("files", "bin-purge", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.Boolean, ct);
        }

        /// <summary>
        /// The anonymous and signed-in overloads send the same "type" field and both return a
        /// 64-bit count.
        /// </summary>
        public Task<long> GetAvailableConsumables(string type, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["type"] = Stringify(type, BrivoViaJson.Context.String);

            var uploadData = CreateUploadData("consumables", "get-available-consumable", requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.Int64, ct);
        }

        public Task<long> GetAvailableConsumables(string account, string token, string type, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["type"] = Stringify(type, BrivoViaJson.Context.String);

            var uploadData = CreateUploadData("consumables", "get-available-consumable", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.Int64, ct);
        }

        /// <summary>
        /// Generate a Trustpilot or G2 review landing URL for the signed-in user.
        /// <c>provider</c> must be <c>Trustpilot</c> or <c>G2</c>;
        /// <c>redirectUrl</c> is the desired destination after authentication (must be a valid HTTP/HTTPS URL).
        /// </summary>
        public async Task<ReviewLinkResult> GenerateReviewLink(
            string account,
            string token,
            string provider,
            string redirectUrl,
            CancellationToken cancellationToken)
        {
            // Because this method is async, this cancellation check and the argument errors below
            // surface in the returned task rather than at the call.
            cancellationToken.ThrowIfCancellationRequested();

            // The provider is normalized before the URL check, so a bad provider is reported ahead
            // of a bad URL.
            var wireProvider = ToWireReviewProvider(provider);
            if (!IsHttpReviewUrl(redirectUrl))
            {
                throw new ArgumentException(
                    "Review redirect URL must be an absolute HTTP or HTTPS URL.",
                    nameof(redirectUrl));
            }

            var requestParams = new NameValueCollection
            {
                ["review-link-request"] = Stringify(
                    new Dictionary<string, string>
                    {
                        ["provider"] = wireProvider,
                        ["redirectUrl"] = redirectUrl
                    },
                    BrivoViaJson.Context.DictionaryStringString)
            };

            var uploadData = CreateUploadData("profile", "generate-review-link", account, token, requestParams);

            var result = await GetServerResponseAsync(
                uploadData,
                BrivoViaJson.Context.ReviewLinkResult,
                cancellationToken);

            // The reply is accepted only if it is not null, names exactly the same wire provider
            // under ordinal comparison, and carries an absolute http or https URL. If the server
            // echoes "Trustpilot" for a "trustpilot" request, the reply is rejected. Otherwise the
            // serialized reply is placed in a BadResponseException.
            if (result == null || !string.Equals(result.Provider, wireProvider, StringComparison.Ordinal)
                || !IsHttpReviewUrl(result.Url))
            {
                throw new BadResponseException(Stringify(result, BrivoViaJson.Context.ReviewLinkResult));
            }

            return result;
        }

        /// <summary>
        /// Gets the user review result for the given provider.
        /// <c>provider</c> must be <c>Trustpilot</c> or <c>G2</c>.
        /// </summary>
        public Task<UserReviewResult> GetUserReview(
            string account,
            string token,
            string provider,
            CancellationToken cancellationToken)
        {
            // This method is not async, so cancellation and a bad provider throw at the call
            // itself.
            cancellationToken.ThrowIfCancellationRequested();

            var wireProvider = ToWireReviewProvider(provider);

            var requestParams = new NameValueCollection
            {
                ["user-review-request"] = Stringify(
                    new Dictionary<string, string> { ["provider"] = wireProvider },
                    BrivoViaJson.Context.DictionaryStringString)
            };

            var uploadData = CreateUploadData("profile", "get-user-review", account, token, requestParams);

            return GetServerResponseAsync(
                uploadData,
                BrivoViaJson.Context.UserReviewResult,
                cancellationToken);
        }
        /// <summary>
        /// Uri.TryCreate with UriKind.Absolute returns false for null or relative input. An ftp URL
        /// parses but fails the scheme test.
        /// </summary>
        private static bool IsHttpReviewUrl(string? url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri)
                   && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Matches case-insensitively and returns the lowercase form, so "TrustPilot" becomes
        /// "trustpilot" and "G2" becomes "g2". Anything else, including null, throws
        /// ArgumentException.
        /// </summary>
        private static string ToWireReviewProvider(string provider)
        {
            if (string.Equals(provider, "trustpilot", StringComparison.OrdinalIgnoreCase))
            {
                return "trustpilot";
            }

            if (string.Equals(provider, "g2", StringComparison.OrdinalIgnoreCase))
            {
                return "g2";
            }

            throw new ArgumentException("Review provider must be Trustpilot or G2.", nameof(provider));
        }
        /// <summary>
        /// Sends the product user id for the signed-in account and reads the reply as a
        /// CelloJwtResult.
        /// </summary>
        public Task<CelloJwtResult> GenerateCelloJwt(string account, string token, string productUserId, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(1)
            {
                ["product-user-id"] = Stringify(productUserId, BrivoViaJson.Context.String),
            };

            var uploadData = CreateUploadData("profile", "generate-cello-jwt", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.CelloJwtResult, ct);
        }

        /// <summary>
        /// Sends one empty "data" entry and awaits no typed result.
        /// </summary>
        public Task FilesPurgeOldUploads(string account, string token, CancellationToken ct)
        {
            var requestParams = new NameValueCollection { ["data"] = string.Empty };

            var uploadData = CreateUploadData("files", "purge-old-uploads", account, token, requestParams);

            return CallApi(uploadData, ct);
        }

        /// <summary>
        /// inAppItems must not be null, because ToArray runs on it before the request is sent.
        /// </summary>
        public async Task<Dictionary<string, Data.InApps.InAppStatus>> CanOfferPricingPlans(string account, string token, IEnumerable<string> inAppItems, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["request"] = Stringify(new Data.InApps.StatusesRequest { InAppItems = inAppItems.ToArray() }, BrivoViaJson.Context.StatusesRequest);
            NameValueCollection uploadData;
            // A null or empty account or token selects the anonymous request; only when both are
            // present is the signed-in form used.
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(token))
            {
                uploadData = CreateUploadData(PaymentsPath, "can-offer-pricing-plans", requestParams);
            }
            else
            {
                uploadData = CreateUploadData(PaymentsPath, "can-offer-pricing-plans", account, token, requestParams);
            }
            var result = await GetServerResponseAsync(uploadData, BrivoViaJson.Context.InAppsStatuses, ct);

            // Only the Statuses dictionary of the reply is returned.
            return result.Statuses;
        }
        /// <summary>
        /// The token is first serialized to a string and placed in WebPushPayload, which
        /// SaveDeviceInfoCore serializes again. The token therefore reaches the request as JSON
        /// text nested inside a JSON field.
        /// </summary>
        public async Task SaveDeviceInfo(WebPushToken info, CancellationToken ct)
        {
            var requestParams = new WebPushPayload
            {
                WebPushToken = Stringify(info, BrivoViaJson.Context.WebPushToken)
            };
            
            await SaveDeviceInfoCore(requestParams, BrivoViaJson.Context.WebPushPayload, ct);
        }

        /// <summary>
        /// Sends the email alone to auth/register-or-signin-no-password and reads the reply as
        /// LoginData.
        /// </summary>
        public Task<LoginData> RegisterOrSignInNoPassword(string email, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["email"] = Stringify(email, BrivoViaJson.Context.String);
            var uploadData = CreateUploadData("auth", "register-or-signin-no-password", requestParams);
            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.LoginData, ct);
        }
        
        /// <summary>
        /// Like ListRecents, but also sends a nullable lastUpdate and returns a ChangedListPager.
        /// </summary>
        public Task<ChangedListPager<RecentFileResult>> ListRecentsOpt(string account, string token, string category, ListOptions options,
            long? lastUpdate, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["category"] = Stringify(category, BrivoViaJson.Context.String);
            requestParams["options"] = Stringify(options, BrivoViaJson.Context.ListOptions);
            requestParams["last-update"] = Stringify(lastUpdate, BrivoViaJson.Context.NullableInt64);
            
            var uploadData = CreateUploadData("files", "list-recents-opt", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.ChangedListPagerRecentFileResult, ct);
        }

        public async Task<IEnumerable<AccountDeviceInfo>> GetAccountDeviceInfos(
            string account, string token,
            string fileAccount, string fileKey,
            IEnumerable<AccountDeviceInfoRequestItem> items,
            CancellationToken ct)
        {
            // The file id is assembled from fileKey and fileAccount, and items is passed on as
            // given.
            var request = new AccountDeviceInfoRequest
            {
                FileId = CreateFileId(fileKey, fileAccount),
                RequestItems = items
            };

            var requestParams = new NameValueCollection { ["request"] = Stringify(request, BrivoViaJson.Context.AccountDeviceInfoRequest) };
            NameValueCollection uploadData;
            // Same rule as CanOfferPricingPlans: account and token must both be non-empty to use
            // the signed-in request.
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(token))
            {
                uploadData = CreateUploadData("collaboration", "account-and-devices-info", requestParams);
            }
            else
            {
                uploadData = CreateUploadData("collaboration", "account-and-devices-info", account, token, requestParams);
            }
            
            var response = await GetServerResponseAsync(uploadData, BrivoViaJson.Context.AccountDeviceInfoResponse, ct);
            
            // Only the ResponseItems of the reply reach the caller.
            return response.ResponseItems;
        }

        /// <summary>
        /// Shared by all four GetExtendedFeatures overloads. The product name is fixed, and subKey
        /// may be null, as the shorter overloads pass.
        /// </summary>
        private NameValueCollection GetExtendedFeaturesParams(
            IEnumerable<string> features,
            string[] subKey)
        {
            // features.ToArray throws ArgumentNullException when features is null, before any
            // request is sent.
            var extendedFeaturesRequest = new ExtendedFeaturesRequest
            {
                Product = "GALREREX_NOW",
                SubKeys = subKey,
                Features = features.ToArray()
            };

            return new NameValueCollection(1) 
            {
                ["extended-features-request"] = Stringify(extendedFeaturesRequest, BrivoViaJson.Context.ExtendedFeaturesRequest)
            };
        }

        /// <summary>
        /// A single builder for IdentityInfo and FindIdentityInfo, so both send the same
        /// auth/identity-info request.
        /// </summary>
        private NameValueCollection CreateIdentityInfoUploadData(string id)
        {
            var requestParams = new NameValueCollection(1);
            requestParams["id"] = Stringify(id, BrivoViaJson.Context.String);
            return CreateUploadData("auth", "identity-info", requestParams);
        }

        /// <summary>
        /// methodName selects the files-sync command, while the request is always sent under
        /// "file-delete-request" and the reply is read as FileSyncResult&lt;bool&gt;.
        /// </summary>
        private Task<Data.SyncFiles.FileSyncResult<bool>> FilesSyncDeleteCore(string account, string token, 
            string methodName, Data.SyncFiles.FileDeleteRequest request, CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("file-delete-request", request,
                BrivoViaJson.Context.FileDeleteRequest);
            var uploadData = CreateUploadData("files-sync", methodName, account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileSyncResultBoolean, ct);
        }

        /// <summary>
        /// Signed-in URL lookup used by UrlAndRevision; type is sent as the stream kind.
        /// </summary>
        private Task<UrlAndRevision> RetrieveDownloadUrlAndRevision(
            string account, string token, FileId id, string revision, string type, CancellationToken ct)
        {
            var requestParams = CreateDownloadUrlParams(id, revision, type);

            var uploadData = CreateUploadData("files", "url-and-revision", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.UrlAndRevision, ct);
        }

        /// <summary>
        /// Builds a one-entry collection holding the serialized object; the files-sync calls use
        /// it.
        /// </summary>
        private NameValueCollection CreateSingleParamNameValueCollection<T>(string paramName, T request, System.Text.Json.Serialization.Metadata.JsonTypeInfo<T> jsonTypeInfo) =>
            new NameValueCollection { [paramName] = Stringify(request, jsonTypeInfo) };

        /// <summary>
        /// Builds the paging options for FilesList from a page size and a cursor.
        /// </summary>
        private ListOptions CreateListOptions(int desiredSize, string nextCursor) =>
            new ListOptions {Size = desiredSize, Cursor = nextCursor};

        /// <summary>
        /// The parameter order is key then account. Every call site in this class passes the key
        /// first.
        /// </summary>
        private FileId CreateFileId(string key, string account) =>
            new FileId {Account = account, Key = key};

        /// <summary>
        /// Mode is the enum member name as text, and Timestamp is read from UnixTimeConverter when
        /// the request is built.
        /// </summary>
        private OpenForCollaborationRequest CreateOpenForCollaborationRequest(FileId id,
            CollaborationMode collaborationMode, string expectedRevision, int maxCollabModelVersion) =>
            new OpenForCollaborationRequest
            {
                Id = id,
                Mode = collaborationMode.ToString(),
                Revision = expectedRevision,
                Timestamp = UnixTimeConverter.UtcNow(),
                CollabModelVersion = maxCollabModelVersion
            };

        private NameValueCollection CreateDownloadUrlParams(FileId id, string revision, string type)
        {
            // Shared by both UrlAndRevision paths, so the anonymous and signed-in requests carry
            // the same four fields.
            const string expires = "expires";

            var requestParams = new NameValueCollection
            {
                ["id"] = Stringify(id, BrivoViaJson.Context.FileId),
                ["revision"] = Stringify(revision, BrivoViaJson.Context.String),
                ["type"] = Stringify(type, BrivoViaJson.Context.String),
            };

            // The expiry is computed on each call as the current UTC time plus one day. It is
            // written with ToString rather than Stringify, unlike the other three fields.
            var expiresTimeStamp = UnixTimeConverter.ToUnixTimestamp(DateTime.UtcNow.AddDays(1));
            requestParams[expires] = expiresTimeStamp.ToString();

            return requestParams;
        }

        /// <summary>
        /// fileId here is the file key, which forms the FileId together with fileAccount;
        /// streamType is sent under "stream-type".
        /// </summary>
        private Task<FileResult> CommitStream(
            string account, string token, string fileAccount, string fileId, string revision, string streamType,
            CancellationToken ct)
        {
            var fileObj = CreateFileId(fileId, fileAccount);

            var requestParams = new NameValueCollection();
            requestParams["id"] = Stringify(fileObj, BrivoViaJson.Context.FileId);
            requestParams["revision"] = Stringify(revision, BrivoViaJson.Context.String);
            requestParams["stream-type"] = Stringify(streamType, BrivoViaJson.Context.String);

            var uploadData = CreateUploadData("files", "stream-commit", account, token, requestParams);

            return GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileResult, ct);
        }

        /// <summary>
        /// All three SaveDeviceInfo overloads end here. The payload is serialized with the caller's
        /// type info, and "nozip" is the literal text "true" rather than a Stringify result.
        /// </summary>
        private Task SaveDeviceInfoCore<T>(T info, System.Text.Json.Serialization.Metadata.JsonTypeInfo<T> jsonTypeInfo, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(2);
            requestParams["payload"] = Stringify(info, jsonTypeInfo);
            requestParams["nozip"] = "true";

            //We do not validate result because we don't know how desktop apps will behave
            var uploadData = CreateUploadData("applications", "save-device-info", requestParams);
            
            return CallApi(uploadData, ct);
        }
    }
}
