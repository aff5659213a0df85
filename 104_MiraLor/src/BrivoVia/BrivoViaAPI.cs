/*
 * Wraps remote API calls for sign-in, profile, files, key-value storage, messages, subscriptions
 * and payments, with one typed method per call. Each method follows the same path. It collects
 * named parameters into a NameValueCollection, mostly passing values through Stringify. It then
 * hands them, with a module name and a method name, to CreateUploadData. The result is sent
 * through GetServerResponseAsync for a typed reply, or through CallApi for an untyped one. Calls
 * made for a signed-in user also pass account and token to CreateUploadData, and many of them run
 * CheckLogedInAndThrow first, so a failed check means no request is built. The private helpers
 * near the end build the FileId, ListOptions, stream request and download-URL parameters that the
 * file methods send.
 */
using OfficeSuite.BrivoVia.Data;
using MiraLor.BrivoVia.Data.Promotions;
using OfficeSuite.BrivoVia.Data.SavePayment;
using MiraLor.BrivoVia.Errors;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.Conversions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.BrivoVia
{
    internal partial class BrivoViaAPI : BrivoViaApiBase
    {
        /// <summary>
        /// The four values go to BrivoViaApiBase unchanged; this constructor adds no setup of its
        /// own.
        /// </summary>
        public BrivoViaAPI(string appId, string deviceId, string apiUrl, string apiLang)
            : base(appId, deviceId, apiUrl, apiLang)
        {

        }

        #region User login

        public Task<LoginData> Login(string id, string password, CancellationToken ct)
        {
            // The keys set here become the parameter names of the request, and the capacity of 2
            // matches the two entries added.
            NameValueCollection collect = new NameValueCollection(2);

            collect["id"] = Stringify(id);
            collect["password"] = Stringify(password);

            // The three-argument CreateUploadData carries no account or token; sign-in and the
            // Register variants all reply with LoginData.
            NameValueCollection uploadData = CreateUploadData("auth", "sign-in", collect);

            // The task is returned without await, so anything thrown while building the request
            // reaches the caller at once rather than through the task.
            return GetServerResponseAsync<LoginData>(uploadData, ct);
        }

        /// <summary>
        /// Same shape as Login; only the server method, auth/register, differs.
        /// </summary>
        public Task<LoginData> Register(string id, string password, CancellationToken ct)
        {
            NameValueCollection collect = new NameValueCollection(2);

            collect["id"] = Stringify(id);
            collect["password"] = Stringify(password);

            NameValueCollection uploadData = CreateUploadData("auth", "register", collect);

            return GetServerResponseAsync<LoginData>(uploadData, ct);
        }

        /// <summary>
        /// Adds fullName as a third parameter, hence the capacity of 3, and posts to
        /// auth/register-with-name.
        /// </summary>
        public Task<LoginData> RegisterWithName(string id, string password, string fullName, CancellationToken ct)
        {
            NameValueCollection collect = new NameValueCollection(3);

            collect["id"] = Stringify(id);
            collect["password"] = Stringify(password);
            collect["fullName"] = Stringify(fullName);

            NameValueCollection uploadData = CreateUploadData("auth", "register-with-name", collect);

            return GetServerResponseAsync<LoginData>(uploadData, ct);
        }

        /// <summary>
        /// Sends a number and a secret to auth/verify-number and, like sign-in, yields LoginData
        /// without needing an account or token.
        /// </summary>
        public Task<LoginData> VerifyNumber(string number, string secret, CancellationToken ct)
        {
            NameValueCollection collect = new NameValueCollection(2);

            collect["number"] = Stringify(number);
            collect["secret"] = Stringify(secret);

            NameValueCollection uploadData = CreateUploadData("auth", "verify-number", collect);

            return GetServerResponseAsync<LoginData>(uploadData, ct);
        }

        /// <summary>
        /// Because this method is async, an exception from CheckLogedInAndThrow is stored in the
        /// returned task instead of being thrown at the call, unlike the non-async methods in this
        /// class.
        /// </summary>
        public async Task Logout(string account, string token, CancellationToken ct)
        {
            CheckLogedInAndThrow(account, token);

            // Sign-out sends no extra parameters; the cast on null fixes which CreateUploadData
            // overload binds, since a bare null carries no type.
            var uploadData = CreateUploadData("profile", "sign-out", account, token, (NameValueCollection)null);

            // The reply from CallApi is awaited only so errors surface, and is then discarded.
            await CallApi(uploadData, ct);
        }

        public async Task Ping(CancellationToken ct)
        {
            // Uses the overload without account or token, so no signed-in user is needed for this
            // call.
            var uploadData = CreateUploadData("applications", "ping-device", (NameValueCollection)null);

            await CallApi(uploadData, ct);
        }
        #endregion

        #region Login Token
        /// <summary>
        /// Not async, so a failing CheckLogedInAndThrow throws straight out of this call rather
        /// than faulting a returned task.
        /// </summary>
        public Task<LoginData> RefreshToken(string account, string token, CancellationToken ct)
        {
            CheckLogedInAndThrow(account, token);

            // The current account and token are sent with no other parameters; the fresh LoginData
            // comes back from profile/refresh-access.
            var uploadData = CreateUploadData("profile", "refresh-access", account, token, (NameValueCollection)null);

            return GetServerResponseAsync<LoginData>(uploadData, ct);
        }
        #endregion

        #region Reset pass

        /// <summary>
        /// Posts only the id to auth/reset-password and ignores the reply apart from errors.
        /// </summary>
        public async Task ResetPassword(string id, CancellationToken token)
        {
            NameValueCollection collection = new NameValueCollection(1);
            collection["id"] = Stringify(id);
            var uploadData = CreateUploadData("auth", "reset-password", collection);

            await CallApi(uploadData, token);
        }

        /// <summary>
        /// Takes the same single id parameter as ResetPassword but targets a different server
        /// method; the CallApi task is returned unawaited.
        /// </summary>
        public Task ResetPasswordRrequest(string id, CancellationToken token)
        {
            NameValueCollection collection = new NameValueCollection(1);
            collection["id"] = Stringify(id);
            var uploadData = CreateUploadData("auth", "reset-password-request", collection);

            return CallApi(uploadData, token);
        }

        /// <summary>
        /// The string token here is a request parameter sent with the id and new password, separate
        /// from the cancellation token ct.
        /// </summary>
        public Task ResetPasswordAttempt(string id, string token, string password, CancellationToken ct)
        {
            NameValueCollection collection = new NameValueCollection(3);
            collection["id"] = Stringify(id);
            collection["token"] = Stringify(token);
            collection["password"] = Stringify(password);
            var uploadData = CreateUploadData("auth", "reset-password-attempt", collection);

            return CallApi(uploadData, ct);
        }
        #endregion

        #region Change password

        public async Task ChangePassword(string oldPass, string newPass, string account, string token, CancellationToken ct)
        {
            // The old and new passwords are sent under the keys old and new to
            // profile/change-password.
            var collection = new NameValueCollection(2);
            collection["old"] = Stringify(oldPass);
            collection["new"] = Stringify(newPass);

            try
            {
                // CreateUploadData sits inside the try, but only ServerCodeErrorException is
                // caught, so every other failure passes through unchanged.
                var uploadData = CreateUploadData("profile", "change-password", account, token, collection);
                await CallApi(uploadData, ct);
            }
            catch (ServerCodeErrorException httpEx)
            {
                // The server code passwordDoesNotMatch becomes InvalidOldPassword, letting callers
                // tell a wrong current password apart from other server errors.
                if (httpEx.Code == ApiErrorCode.passwordDoesNotMatch)
                {
                    throw new InvalidOldPassword();
                }
                else
                {
                    // The bare throw rethrows with the original stack trace, keeping any other
                    // server code intact for the caller.
                    throw;
                }
            }
        }

        #endregion

        #region provider

        public Task<LoginData> SignWithCode(string code, string redirectUri, LoginType type, CancellationToken ct)
        {
            // The enum is cast to int and that number, not the enum name, is what the server
            // receives as type.
            var lt = (int)type;
            // Only google and facebook pass this check; any other LoginType throws
            // BrivoViaException at the call, before any request is built.
            if (type != LoginType.google && type != LoginType.facebook)
                throw new BrivoViaException("Wrong login type.");

            var data = new NameValueCollection(2);
            data["type"] = lt.ToString();

            data["code"] = Stringify(code);
            // redirect_uri is stored as given, while code goes through Stringify.
            data["redirect_uri"] = redirectUri;

            var uploadData = CreateUploadData("connect", "connect-by-code", data);
            return GetServerResponseAsync<LoginData>(uploadData, ct);
        }

        public Task<LoginData> SignInWithExchangeCode(string exchangeCode, string account, CancellationToken ct)
        {
            var dataToSend = new NameValueCollection();
            // The exchange code goes through Stringify while account is stored raw; no token is
            // involved, so the three-argument CreateUploadData is used.
            dataToSend["xchangeCode"] = Stringify(exchangeCode);
            dataToSend["account"] = account;

            var uploadData = CreateUploadData("auth", "sign-in-by-xchange-code", dataToSend);

            return GetServerResponseAsync<LoginData>(uploadData, ct);
        }

        #endregion

        #region Features

        /// <summary>
        /// Parses the raw JSON reply by hand into PurchaseInfo instead of relying on
        /// GetServerResponseAsync.
        /// </summary>
        public async Task<PurchaseInfo> GetFeatures(string account, string token, CancellationToken ct)
        {
            CheckLogedInAndThrow(account, token);

            var data = new NameValueCollection(1);
            // The product name is fixed in code, so callers cannot request features for any other
            // product.
            data["product"] = Stringify("OFFICESUITE_NOW");

            var uploadData = CreateUploadData("payments", "get-features", account, token, data);

            // The as cast yields null if the reply is not a JToken; that null then fails on its
            // first indexing inside the try and surfaces as BadResponseException.
            var resultObj = await CallApi(uploadData, ct) as JToken;

            var result = new PurchaseInfo();

            try
            {
                // Enum.Parse without ignoreCase needs the status text to match a
                // PurchaseInfoStatus name exactly, case included, and throws on an unknown name.
                result.Status = (PurchaseInfoStatus)Enum.Parse(typeof(PurchaseInfoStatus), resultObj["status"].Value<string>());
                // A missing expires key gives a null token, and Value<string> on null throws; the
                // catch below wraps that failure.
                result.Expires = ParseDateTime(resultObj["expires"].Value<string>());

                result.PlanName = resultObj["pricingPlanName"].Value<string>();

                var features = resultObj["features"];

                // Enumerating a JSON object yields its properties, so a features object of
                // {"a":"1","b":"2"} adds a→"1" and b→"2"; any child that is not a JProperty is
                // skipped by the null check.
                foreach (var item in features)
                {
                    var prop = item as JProperty;
                    if (prop != null)
                    {
                        var name = prop.Name;
                        var value = prop.Value.Value<string>();
                        result.Features.Add(name, value);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any parsing failure, such as a null reply, a missing key or bad status text,
                // becomes BadResponseException with an empty message and the cause as the inner
                // exception, so a partly filled PurchaseInfo is never returned.
                throw new BadResponseException(string.Empty, ex);
            }

            return result;
        }
        #endregion

        #region Exchange codes

        public async Task<string> GetExchangeCode(string account, string token, string forApp, CancellationToken ct)
        {
            CheckLogedInAndThrow(account, token);

            var data = new NameValueCollection(1);
            data["application"] = Stringify(forApp);

            var uploadData = CreateUploadData("profile", "issue-xchange-code", account, token, data);

            // The as cast returns null rather than throwing when the reply is not a string, so
            // callers can receive a null code.
            var output = await CallApi(uploadData, ct) as string;

            return output;
        }
        #endregion

        #region device info

        public async Task SaveDeviceInfo(DeviceInfo info, CancellationToken ct)
        {
            var dataToSend = new NameValueCollection(2);
            // The payload is serialized with System.Text.Json rather than Stringify or Newtonsoft,
            // so DeviceInfo follows that library's naming and attribute rules.
            dataToSend["payload"] = System.Text.Json.JsonSerializer.Serialize(info);
            // nozip is the literal text "true" here, whereas SavePayment passes Stringify(true)
            // for the same key.
            dataToSend["nozip"] = "true";

            var uploadData = CreateUploadData("applications", "save-device-info", dataToSend);

            await CallApi(uploadData, ct);
        }
        #endregion

        #region files

        #region list
        public Task<Pager> GetFilesListAsync(string account, string token, string rootKey, int desiredSize, string nextCursor, CancellationToken ct)
        {
            // The root key is paired with the caller's own account, so the listing always targets
            // that account's files.
            var rootId = CreateFileId(rootKey, account);
            // desiredSize and nextCursor are sent together as one ListOptions object under the
            // options key.
            var listOptions = CreateListOptions(desiredSize, nextCursor);

            var dataToSend = new NameValueCollection();

            dataToSend["root"] = Stringify(rootId);
            dataToSend["options"] = Stringify(listOptions);

            var uploadData = CreateUploadData("files", "list", account, token, dataToSend);

            return GetServerResponseAsync<Pager>(uploadData, ct);
        }

        #endregion

        #region details

        /// <summary>
        /// fileAccount and the caller's account are separate parameters, so the FileId may name a
        /// different account from the one signing the request.
        /// </summary>
        public Task<FileDetails> FileDetails(string account, string token, string fileAccount, string fileKey, CancellationToken ct)
        {
            var dataToSend = new NameValueCollection();

            var fileId = CreateFileId(fileKey, fileAccount);
            dataToSend["id"] = Stringify(fileId);

            var uploadData = CreateUploadData("files", "details", account, token, dataToSend);

            return GetServerResponseAsync<FileDetails>(uploadData, ct);
        }

        /// <summary>
        /// Builds the same request as the overload above, but without account or token.
        /// </summary>
        public Task<FileDetails> FileDetails(string fileAccount, string fileKey, CancellationToken ct)
        {
            var dataToSend = new NameValueCollection();

            var fileId = CreateFileId(fileKey, fileAccount);
            dataToSend["id"] = Stringify(fileId);

            var uploadData = CreateUploadData("files", "details", dataToSend);

            return GetServerResponseAsync<FileDetails>(uploadData, ct);
        }

        #endregion

        #region download url

        /// <summary>
        /// Both URL overloads share CreateDownloadUrlParams, so id, revision, type and expiry are
        /// identical; only the presence of account and token differs.
        /// </summary>
        public Task<string> RetrieveFileDownloadUrl(string account, string token, string fileAccount, string fileKey, CancellationToken ct)
        {
            var dataToSend = CreateDownloadUrlParams(fileAccount, fileKey);

            var uploadData = CreateUploadData("files", "url", account, token, dataToSend);

            return GetServerResponseAsync<string>(uploadData, ct);
        }

        public Task<string> RetrieveFileDownloadUrl(string fileAccount, string fileKey, CancellationToken ct)
        {
            var dataToSend = CreateDownloadUrlParams(fileAccount, fileKey);

            var uploadData = CreateUploadData("files", "url", dataToSend);

            return GetServerResponseAsync<string>(uploadData, ct);
        }

        #endregion

        #region create stream

        public Task<FileStreamCreateResult> CreateStreamForExistingFile(string account, string token, string fileAccount, string fileId, string fileName, string contentType, CancellationToken ct)
        {
            // The FileId also carries the file name and becomes the request Id with a null parent;
            // CreateStreamForNewFile does the reverse.
            var file = CreateFileId(fileId, fileAccount);
            file.Name = fileName;

            var request = CreateStreamRequest(null, file, DataType.File, fileName, contentType);

            var dataToSend = new NameValueCollection();
            dataToSend["request"] = Stringify(request);

            var uploadData = CreateUploadData("files", "stream-create", account, token, dataToSend);

            return GetServerResponseAsync<FileStreamCreateResult>(uploadData, ct);
        }

        public Task<FileStreamCreateResult> CreateStreamForNewFile(string account, string token, string parentId, string fileName, string contentType, CancellationToken ct)
        {
            // The parent folder is always resolved in the caller's own account, and the request
            // has a parent but a null Id.
            var parent = CreateFileId(parentId, account);

            var request = CreateStreamRequest(parent, null, DataType.File, fileName, contentType);

            var dataToSend = new NameValueCollection();
            dataToSend["request"] = Stringify(request);

            var uploadData = CreateUploadData("files", "stream-create", account, token, dataToSend);

            return GetServerResponseAsync<FileStreamCreateResult>(uploadData, ct);
        }

        #endregion

        #region stream commit

        /// <summary>
        /// Commits the given revision for the file, with stream-type fixed to "file".
        /// </summary>
        public Task<FileResult> StreamCommit(string account, string token, string fileAccount, string fileId, string revision, CancellationToken ct)
        {
            var file = CreateFileId(fileId, fileAccount);

            var dataToSend = new NameValueCollection();
            dataToSend["id"] = Stringify(file);
            dataToSend["revision"] = Stringify(revision);
            dataToSend["stream-type"] = Stringify("file");

            var uploadData = CreateUploadData("files", "stream-commit", account, token, dataToSend);

            return GetServerResponseAsync<FileResult>(uploadData, ct);
        }
        #endregion

        #region make-path
        /// <summary>
        /// The whole path is sent as one list of names, and the reply is read as a sequence of
        /// FileResult.
        /// </summary>
        public Task<IEnumerable<FileResult>> MakePath(string account, string token, IEnumerable<string> path, CancellationToken ct)
        {
            var dataToSend = new NameValueCollection();
            dataToSend["path"] = Stringify(path);

            var uploadData = CreateUploadData("files", "make-path", account, token, dataToSend);

            return GetServerResponseAsync<IEnumerable<FileResult>>(uploadData, ct);
        }
        #endregion

        #region mkdir
        public Task<FileResult> Mkdir(string account, string token, string parentId, string folderName, CancellationToken ct)
        {
            var dataToSend = new NameValueCollection();

            // A null folderName throws here. A name without a trailing slash gets one, so "Docs"
            // becomes "Docs/", while "Docs/" is left as is.
            if (!folderName.EndsWith("/"))
            {
                folderName += "/";
            }

            // The parent is resolved in the caller's own account.
            var parentFile = CreateFileId(parentId, account);
            dataToSend["parent"] = Stringify(parentFile);
            dataToSend["name"] = Stringify(folderName);

            var uploadData = CreateUploadData("files", "mkdir", account, token, dataToSend);

            return GetServerResponseAsync<FileResult>(uploadData, ct);
        }
        #endregion

        #region delete

        public Task<bool> DeleteFile(string account, string token, string fileId, CancellationToken ct)
        {
            var file = CreateFileId(fileId, account);

            var dataToSend = new NameValueCollection();
            // The id is serialized with JsonConvert.SerializeObject directly instead of going
            // through Stringify like the other file calls.
            dataToSend["id"] = JsonConvert.SerializeObject(file);

            var uploadData = CreateUploadData("files", "delete", account, token, dataToSend);

            return GetServerResponseAsync<bool>(uploadData, ct);
        }
        #endregion

        #region rename
        /// <summary>
        /// Declared as Task, so the bool from GetServerResponseAsync&lt;bool&gt; is hidden behind
        /// the non-generic return type.
        /// </summary>
        public Task Rename(string account, string token, string fileOrFolderId, string newName, CancellationToken ct)
        {
            var fileOrFolder = CreateFileId(fileOrFolderId, account);

            var dataToSend = new NameValueCollection();

            dataToSend["id"] = Stringify(fileOrFolder);
            dataToSend["new-name"] = Stringify(newName);

            var uploadData = CreateUploadData("files", "rename", account, token, dataToSend);

            return GetServerResponseAsync<bool>(uploadData, ct);
        }
        #endregion
        #endregion

        #region storage
        #region bin get all
        /// <summary>
        /// limit defaults to 1000 and follows ct because optional parameters must come last;
        /// key-prefix, limit and cursor all go through Stringify.
        /// </summary>
        public Task<BinPagedResult> StorageBinGetAll(string account, string token, string keyPrefix, string cursor, CancellationToken ct, int limit = 1000)
        {
            CheckLogedInAndThrow(account, token);

            var dataToSend = new NameValueCollection(3);
            dataToSend["key-prefix"] = Stringify(keyPrefix);
            dataToSend["limit"] = Stringify(limit);
            dataToSend["cursor"] = Stringify(cursor);

            var uploadData = CreateUploadData("storage", "bin-get-all", account, token, dataToSend);

            return GetServerResponseAsync<BinPagedResult>(uploadData, ct);
        }
        #endregion

        #region bin list
        /// <summary>
        /// Takes the same parameters as StorageBinGetAll but posts to bin-list instead of
        /// bin-get-all.
        /// </summary>
        public Task<BinPagedResult> StorageBinList(string account, string token, string keyPrefix, string cursor, CancellationToken ct, int limit = 1000)
        {
            CheckLogedInAndThrow(account, token);

            var dataToSend = new NameValueCollection(3);
            dataToSend["key-prefix"] = Stringify(keyPrefix);
            dataToSend["limit"] = Stringify(limit);
            dataToSend["cursor"] = Stringify(cursor);

            var uploadData = CreateUploadData("storage", "bin-list", account, token, dataToSend);

            return GetServerResponseAsync<BinPagedResult>(uploadData, ct);
        }
        #endregion

        #region bin get keys
        /// <summary>
        /// Fetches blobs for an explicit list of keys in a single request.
        /// </summary>
        public Task<List<Blob>> StorageBinGetKeys(string account, string token, List<string> keys, CancellationToken ct)
        {
            CheckLogedInAndThrow(account, token);

            var dataToSend = new NameValueCollection(1);
            dataToSend["keys"] = Stringify(keys);

            var uploadData = CreateUploadData("storage", "bin-get-keys", account, token, dataToSend);

            return GetServerResponseAsync<List<Blob>>(uploadData, ct);

        }

        #endregion

        #region bin put
        /// <summary>
        /// lastKnownTimestamp is nullable here, so a put may pass null through Stringify in place
        /// of a timestamp.
        /// </summary>
        public Task<BinUpdateResult> StorageBinPut(string account, string token, string key, string value, long? lastKnownTimestamp, CancellationToken ct)
        {
            CheckLogedInAndThrow(account, token);

            var dataToSend = new NameValueCollection(3);
            dataToSend["key"] = Stringify(key);

            dataToSend["value"] = Stringify(value);
            dataToSend["last-known-timestamp"] = Stringify(lastKnownTimestamp);

            var uploadData = CreateUploadData("storage", "bin-put", account, token, dataToSend);

            return GetServerResponseAsync<BinUpdateResult>(uploadData, ct);
        }
        #endregion

        #region bin delete
        /// <summary>
        /// Unlike StorageBinPut, the timestamp is a required long, so every delete sends one.
        /// </summary>
        public Task<BinUpdateResult> StorageBinDelete(string account, string token, string key, long lastKnownTimestamp, CancellationToken ct)
        {
            CheckLogedInAndThrow(account, token);

            var dataToSend = new NameValueCollection(3);
            dataToSend["key"] = Stringify(key);
            dataToSend["last-known-timestamp"] = Stringify(lastKnownTimestamp);

            var uploadData = CreateUploadData("storage", "bin-delete", account, token, dataToSend);

            return GetServerResponseAsync<BinUpdateResult>(uploadData, ct);
        }
        #endregion
        #endregion

        #region Messages
        /// <summary>
        /// Messages are fetched without account or token, filtered by group and capped by limit.
        /// </summary>
        public Task<IEnumerable<PromotionData>> PollMessages(string group, int limit, CancellationToken ct)
        {
            var dataToSend = new NameValueCollection(2);
            dataToSend["group"] = Stringify(group);
            dataToSend["limit"] = Stringify(limit);

            var uploadData = CreateUploadData("applications", "poll-messages", dataToSend);

            return GetServerResponseAsync<IEnumerable<PromotionData>>(uploadData, ct);
        }

        /// <summary>
        /// Returns messages for multiple groups.
        /// </summary>
        public Task<IEnumerable<PromotionData>> PollMessagesMultiGroups(IEnumerable<string> groups, int limit, CancellationToken ct)
        {
            var dataToSend = new NameValueCollection(2);
            // The whole group list is sent under the same key, group, that PollMessages uses for a
            // single name; only the server method differs.
            dataToSend["group"] = Stringify(groups);
            dataToSend["limit"] = Stringify(limit);

            var uploadData = CreateUploadData("applications", "poll-messages-multi-groups", dataToSend);

            return GetServerResponseAsync<IEnumerable<PromotionData>>(uploadData, ct);
        }
        #endregion

        #region Subscriptions
        /// <summary>
        /// Sends one key to subscriptions/create-subscription-with-key for the signed-in account
        /// and returns the typed result.
        /// </summary>
        public Task<CreateSubscriptionWithKeyResult> CreateSubscriptionWithKey(string account, string token, string key, CancellationToken ct)
        {
            CheckLogedInAndThrow(account, token);

            var dataToSend = new NameValueCollection(1);
            dataToSend["key"] = Stringify(key);

            var uploadData = CreateUploadData("subscriptions", "create-subscription-with-key", account, token, dataToSend);

            return GetServerResponseAsync<CreateSubscriptionWithKeyResult>(uploadData, ct);
        }
        #endregion

        #region Verify email on signup
        /// <summary>
        /// Posts the id to auth/resend-validation and discards the reply apart from errors.
        /// </summary>
        public async Task ResendValidation(string id, CancellationToken token)
        {
            var data = new NameValueCollection(1);
            data["id"] = Stringify(id);

            var uploadData = CreateUploadData("auth", "resend-validation", data);

            await CallApi(uploadData, token);
        }

        /// <summary>
        /// Takes the same single id parameter as ResendValidation but targets the after-reset
        /// server method.
        /// </summary>
        public async Task ResendValidationAfterReset(string id, CancellationToken token)
        {
            var data = new NameValueCollection(1);
            data["id"] = Stringify(id);

            var uploadData = CreateUploadData("auth", "resend-validation-after-reset", data);

            await CallApi(uploadData, token);
        }
        #endregion

        #region Profile pic
        /// <summary>
        /// The picture string is sent as given through Stringify, with no encoding done here;
        /// contentType travels alongside, and the updated Profile is returned.
        /// </summary>
        public Task<Profile> SaveProfilePicture(string account, string token, string base64EncodedPicture, string contentType, CancellationToken ct)
        {
            var data = new NameValueCollection();
            data["picture"] = Stringify(base64EncodedPicture);
            data["contentType"] = Stringify(contentType);

            var uploadData = CreateUploadData("profile", "save-profile-picture", account, token, data);

            return GetServerResponseAsync<Profile>(uploadData, ct);
        }
        #endregion

        #region Meta

        /// <summary>
        /// The whole dictionary is sent as one meta parameter, so how its object values appear
        /// depends on Stringify.
        /// </summary>
        public Task SaveMeta(string account, string token, Dictionary<string, object> meta, CancellationToken ct)
        {
            var data = new NameValueCollection();
            data["meta"] = Stringify(meta);

            var uploadData = CreateUploadData("profile", "save-meta", account, token, data);

            return CallApi(uploadData, ct);

        }
        #endregion

        #region file - share publicly.

        /// <summary>
        /// Sends share as true or false together with the FileId built from fileKey and
        /// fileAccount; the reply is ignored apart from errors.
        /// </summary>
        public Task SharePublicly(string account, string token,
                                string fileAccount, string fileKey,
                                bool share,
                                CancellationToken ct)
        {
            var dataToSend = new NameValueCollection();

            var fileId = CreateFileId(fileKey, fileAccount);
            dataToSend["share"] = Stringify(share);
            dataToSend["id"] = Stringify(fileId);

            var uploadData = CreateUploadData("files", "share-publicly", account, token, dataToSend);

            return CallApi(uploadData, ct);

        }

        #endregion

        #region save payment
        public Task<SavePaymentResult> SavePayment(string account, string token, Payment payment, CancellationToken ct)
        {
            CheckLogedInAndThrow(account, token);

            var dataToSend = new NameValueCollection();

            // nozip is passed through Stringify here, unlike the raw "true" used by
            // SaveDeviceInfo, and is sent with the payment object.
            dataToSend["nozip"] = Stringify(true);
            dataToSend["payment"] = Stringify(payment);

            var uploadData = CreateUploadData("payments", "save-payment", account, token, dataToSend);

            return GetServerResponseAsync<SavePaymentResult>(uploadData, ct);
        }
        #endregion

        #region helper methods

        /// <summary>
        /// Bundles page size and cursor into the ListOptions that GetFilesListAsync sends.
        /// </summary>
        private ListOptions CreateListOptions(int desiredSize, string nextCursor)
        {
            return new ListOptions()
            {
                Size = desiredSize,
                Cursor = nextCursor
            };
        }

        /// <summary>
        /// The argument order is key first, then account, the reverse of the public methods that
        /// take an account before a key; call sites swap them accordingly.
        /// </summary>
        private FileId CreateFileId(string key, string account)
        {
            return new FileId()
            {
                Account = account,
                Key = key
            };
        }

        /// <summary>
        /// At both call sites exactly one of parent and id is set: new files pass a parent, and
        /// existing files pass an id.
        /// </summary>
        private FileStreamRequest CreateStreamRequest(FileId parent, FileId id, DataType type, string fileName, string contentType)
        {
            return new FileStreamRequest()
            {
                Parent = parent,
                Type = type,
                Name = fileName,
                ContentType = contentType,
                Id = id
            };
        }

        private NameValueCollection CreateDownloadUrlParams(string fileAccount, string fileKey)
        {
            var fileId = CreateFileId(fileKey, fileAccount);

            // Every download URL request sends an empty revision and a type of "file".
            var dataToSend = new NameValueCollection
            {
                ["id"] = Stringify(fileId),
                ["revision"] = Stringify(string.Empty),
                ["type"] = Stringify("file")
            };

            // The expiry is computed per call as one day after the current UTC time, converted by
            // UnixTimeConverter, and stored with ToString rather than Stringify.
            var expires = UnixTimeConverter.ToUnixTimestamp(DateTime.UtcNow.AddDays(1));
            dataToSend["expires"] = expires.ToString();

            return dataToSend;
        }

        #endregion

        #region azure ad
        /// <summary>
        /// Sends the payload object without account or token and returns the reply as a string.
        /// </summary>
        public Task<string> GetAzureAdAccessToken(AszureTokenPayload payload, CancellationToken ct)
        {
            var dataToSend = new NameValueCollection();
            dataToSend["payload"] = Stringify(payload);

            var uploadData = CreateUploadData("applications", "get-azure-ad-access-token", dataToSend);

            return GetServerResponseAsync<string>(uploadData, ct);
        }
        #endregion
    }
}
