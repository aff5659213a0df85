// The rest of the account service's contract (OfficeSuite.BrivoVia.Contracts.IBrivoViaAPI) on this client:
// the calls as the other version of the client (013) makes them, each packed through CreateUploadData and
// sent through CallApi or GetServerResponseAsync of BrivoViaApiBase.
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Conversions;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.InApps;
using OfficeSuite.BrivoVia.Data.SavePayment;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using MiraLor.BrivoVia.Errors;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Threading.Tasks;
using SyncFiles = OfficeSuite.BrivoVia.Data.SyncFiles;

namespace MiraLor.BrivoVia
{
    internal partial class BrivoViaAPI : IBrivoViaAPI
    {
        private const string PaymentsPath = "payments";

        private const string FileStreamType = "file";

        public string Lang
        {
            get => _apiLang;
            set => _apiLang = value;
        }

        public Task ClientInstalled(string installationId, Dictionary<string, string> payload, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["installation-id"] = Stringify(installationId);
            requestParams["payload"] = Stringify(payload);

            var uploadData = CreateUploadData("applications", "client-installed", requestParams);

            return CallApi(uploadData, ct);
        }

        public Task<string> GetAzureAdAccessToken(AzureTokenPayload payload, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["payload"] = Stringify(payload);
            var uploadData = CreateUploadData("applications", "get-azure-ad-access-token", requestParams);
            return GetServerResponseAsync<string>(uploadData, ct);
        }

        public Task SaveDeviceInfo(FirebaseTokenPayload info, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(2);
            requestParams["payload"] = Stringify(info);
            requestParams["nozip"] = "true";
            var uploadData = CreateUploadData("applications", "save-device-info", requestParams);
            return CallApi(uploadData, ct);
        }

        public Task SaveDeviceInfo(WebPushToken info, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(2);
            requestParams["payload"] = Stringify(new WebPushPayload { WebPushToken = Stringify(info) });
            requestParams["nozip"] = "true";
            var uploadData = CreateUploadData("applications", "save-device-info", requestParams);
            return CallApi(uploadData, ct);
        }

        public Task<IdentityInfo> FindIdentityInfo(string id, System.Threading.CancellationToken ct)
        {
            var uploadData = CreateIdentityInfoUploadData(id);
            return GetOptionalServerResponseAsync<IdentityInfo>(uploadData, ct);
        }

        public Task<IdentityInfo> IdentityInfo(string id, System.Threading.CancellationToken ct)
        {
            var uploadData = CreateIdentityInfoUploadData(id);
            return GetServerResponseAsync<IdentityInfo>(uploadData, ct);
        }

        public Task<LoginData> RegisterOrSignInNoPassword(string email, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["email"] = Stringify(email);
            var uploadData = CreateUploadData("auth", "register-or-signin-no-password", requestParams);
            return GetServerResponseAsync<LoginData>(uploadData, ct);
        }

        public Task ResetPasswordRequest(string id, System.Threading.CancellationToken token)
        {
            var requestParams = new NameValueCollection(1)
            {
                ["id"] = Stringify(id),
            };

            var uploadData = CreateUploadData("auth", "reset-password-request", requestParams);

            return CallApi(uploadData, token);
        }

        public Task<LoginData> SignInByToken(string accountId, string token, System.Threading.CancellationToken ct)
        {
            CheckLogedInAndThrow(accountId, token);

            var requestParams = new NameValueCollection(2)
            {
                ["id"] = Stringify(accountId),
                ["token"] = Stringify(token),
            };
            var uploadData = CreateUploadData("auth", "sign-in-by-token", requestParams);
            return GetServerResponseAsync<LoginData>(uploadData, ct);
        }

        public Task<ValidateEmailData> ValidateEmail(string appSecret, string email, string source, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection(3);
            var validationRequest = new { email, source };

            var ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            var command = "validate-email-address";
            var path = "applications";

            var stringToSign = $"path={path}&command={command}&ts={ts}&secret={appSecret}";
            var sign = Convert.ToBase64String(Encoding.UTF8.GetBytes(stringToSign));

            requestParams["validation-request"] = Stringify(validationRequest);
            requestParams["sign"] = sign;
            requestParams["ts"] = Stringify(ts);

            var uploadData = CreateUploadData(path, command, requestParams);

            return GetServerResponseAsync<ValidateEmailData>(uploadData, ct);
        }

        public async Task<IEnumerable<AccountDeviceInfo>> GetAccountDeviceInfos(string account, string token, string fileAccount, string fileKey, IEnumerable<AccountDeviceInfoRequestItem> items, System.Threading.CancellationToken ct)
        {
            var request = new AccountDeviceInfoRequest
            {
                FileId = CreateFileId(fileKey, fileAccount),
                RequestItems = items
            };

            var requestParams = new NameValueCollection { ["request"] = Stringify(request) };
            NameValueCollection uploadData;
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(token))
            {
                uploadData = CreateUploadData("collaboration", "account-and-devices-info", requestParams);
            }
            else
            {
                uploadData = CreateUploadData("collaboration", "account-and-devices-info", account, token, requestParams);
            }
            
            var response = await GetServerResponseAsync<AccountDeviceInfoResponse>(uploadData, ct);
            
            return response.ResponseItems;
        }

        public Task<bool> CheckConnectEnabled(System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["data"] = string.Empty;
            var uploadData = CreateUploadData("connect", "check-connect-enabled", requestParams);

            return GetServerResponseAsync<bool>(uploadData, ct);
        }

        public Task<LoginData> ConnectByCodeWithMetadata(string code, ConnectWithCodeMetadata metadata, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection(2)
            {
                ["code"] = Stringify(code),
                ["metadata"] = Stringify(metadata),
            };

            var uploadData = CreateUploadData("connect", "connect-by-code-with-metadata", requestParams);

            return GetServerResponseAsync<LoginData>(uploadData, ct);
        }

        public async Task<string> GetCountryCode(System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["data"] = string.Empty;
            var uploadData = CreateUploadData("connect", "check-connect-enabled", requestParams);

            var headers = await GetServerResponseHeadersAsync(uploadData, ct);

            return headers["country"];
        }

        public Task<LoginData> SignWithCode(string code, string redirectUri, LoginKind type, System.Threading.CancellationToken ct)
        {
            if (type != LoginKind.facebook && type != LoginKind.google)
            {
                throw new BrivoViaException("Wrong login type.");
            }

            var requestParams = new NameValueCollection(2)
            {
                ["type"] = ((int)type).ToString(),
                ["code"] = Stringify(code),
                ["redirect_uri"] = redirectUri,
            };

            var uploadData = CreateUploadData("connect", "connect-by-code", requestParams);

            return GetServerResponseAsync<LoginData>(uploadData, ct);
        }

        public Task<long> GetAvailableConsumables(string type, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["type"] = Stringify(type);

            var uploadData = CreateUploadData("consumables", "get-available-consumable", requestParams);

            return GetServerResponseAsync<long>(uploadData, ct);
        }

        public Task<long> GetAvailableConsumables(string account, string token, string type, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["type"] = Stringify(type);

            var uploadData = CreateUploadData("consumables", "get-available-consumable", account, token, requestParams);

            return GetServerResponseAsync<long>(uploadData, ct);
        }

        public Task<ConsumableSettings> GetConsumableSettings(ConsumableSettingsRequest request, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["request"] = Stringify(request);

            var uploadData = CreateUploadData("consumables", "get-consumable-settings", requestParams);

            return GetServerResponseAsync<ConsumableSettings>(uploadData, ct);
        }

        public Task<ConsumableSettings> GetConsumableSettings(string account, string token, ConsumableSettingsRequest request, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["request"] = Stringify(request);

            var uploadData = CreateUploadData("consumables", "get-consumable-settings", account, token, requestParams);

            return GetServerResponseAsync<ConsumableSettings>(uploadData, ct);
        }

        public Task<FileResult> CommitFileStream(string account, string token, string fileAccount, string fileKey, string revision, System.Threading.CancellationToken ct)
        {
            return CommitStream(account, token, fileAccount, fileKey, revision, FileStreamType, ct);
        }

        public Task<FileResult> CopyNow(string account, string token, FileId src, FileId dst, DeduplicateStrategy strategy, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["src"] = Stringify(src);
            requestParams["dst"] = Stringify(dst);
            requestParams["strategy"] = Stringify(strategy);
            var uploadData = CreateUploadData("files", "files-copy-now", account, token, requestParams);

            return GetServerResponseAsync<FileResult>(uploadData, ct);
        }

        public Task<FileStreamCreateResult> CreateStreamVersion(string account, string token, FileStreamRequest request, string session, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["request"] = Stringify(request);
            requestParams["session"] = Stringify(session);

            var uploadData = CreateUploadData("files", "stream-create-version", account, token, requestParams);

            return GetServerResponseAsync<FileStreamCreateResult>(uploadData, ct);
        }

        public Task<bool> Delete(string account, string token, string fileId, System.Threading.CancellationToken ct)
        {
            var id = CreateFileId(fileId, account);
            var requestParams = new NameValueCollection();
            requestParams["id"] = Stringify(id);
            var uploadData = CreateUploadData("files", "delete", account, token, requestParams);

            return GetServerResponseAsync<bool>(uploadData, ct);
        }

        public Task<bool> FilesBinPurge(string account, string token, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection { ["data"] = string.Empty };
            var uploadData = CreateUploadData("files", "bin-purge", account, token, requestParams);

            return GetServerResponseAsync<bool>(uploadData, ct);
        }

        public Task<Pager<FileResult>> FilesList(string account, string token, string rootAccount, string rootKey, int desiredSize, string nextCursor, System.Threading.CancellationToken ct)
        {
            var root = CreateFileId(rootKey, rootAccount);
            var options = CreateListOptions(desiredSize, nextCursor);

            var requestParams = new NameValueCollection();
            requestParams["root"] = Stringify(root);
            requestParams["options"] = Stringify(options);

            var uploadData = CreateUploadData("files", "list", account, token, requestParams);

            return GetServerResponseAsync<Pager<FileResult>>(uploadData, ct);
        }

        public Task<Pager<SharedFileResult>> FilesListSharedWithMe(string account, string token, ListSharedFilesRequest request, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["request"] = Stringify(request);

            var uploadData = CreateUploadData("files", "list-shared-with-me", account, token, requestParams);

            return GetServerResponseAsync<Pager<SharedFileResult>>(uploadData, ct);
        }

        public Task<Pager<SharedFileResult>> FilesListSharedWithMeRecursive(string account, string token, ListSharedFilesRequest request, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["request"] = Stringify(request);

            var uploadData = CreateUploadData("files", "list-shared-with-me-recursive", account, token, requestParams);

            return GetServerResponseAsync<Pager<SharedFileResult>>(uploadData, ct);
        }

        public Task FilesPurgeOldUploads(string account, string token, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection { ["data"] = string.Empty };

            var uploadData = CreateUploadData("files", "purge-old-uploads", account, token, requestParams);

            return CallApi(uploadData, ct);
        }

        public Task<FileResult> Find(string account, string token, FileId parentId, string name, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["parent"] = Stringify(parentId);
            requestParams["name"] = Stringify(name);

            var uploadData = CreateUploadData("files", "find", account, token, requestParams);

            return GetServerResponseAsync<FileResult>(uploadData, ct);
        }

        public Task<Pager<FileResult>> ListDirectories(string account, string token, FileId id, ListOptions options, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["root"] = Stringify(id);
            requestParams["options"] = Stringify(options);
            var uploadData = CreateUploadData("files", "list-dirs", account, token, requestParams);

            return GetServerResponseAsync<Pager<FileResult>>(uploadData, ct);
        }

        public Task<ChangedListPager<FavoriteFileResult>> ListFavorites(string account, string token, ListOptions options, System.Collections.Generic.List<string> filterSuffixes, long? lastUpdate, System.Threading.CancellationToken ct)
        {
            var request = new
            {
                dirsOrFiles = DirsOrFiles.FilesOnly,
                options,
                sortOrder = new { direction = "desc", sort = "favorite" },
                filter = new { suffixes = filterSuffixes }
            };

            var requestParams = new NameValueCollection();
            requestParams["request"] = Stringify(request);
            requestParams["last-update"] = Stringify(lastUpdate);

            var uploadData = CreateUploadData("files", "list-favorites", account, token, requestParams);

            return GetServerResponseAsync<ChangedListPager<FavoriteFileResult>>(uploadData, ct);
        }

        public Task<Pager<RecentFileResult>> ListRecents(string account, string token, string category, ListOptions options, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["category"] = Stringify(category);
            requestParams["options"] = Stringify(options);
            var uploadData = CreateUploadData("files", "list-recents", account, token, requestParams);

            return GetServerResponseAsync<Pager<RecentFileResult>>(uploadData, ct);
        }

        public Task<ChangedListPager<RecentFileResult>> ListRecentsOpt(string account, string token, string category, ListOptions options, long? lastUpdate, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["category"] = Stringify(category);
            requestParams["options"] = Stringify(options);
            requestParams["last-update"] = Stringify(lastUpdate);
            
            var uploadData = CreateUploadData("files", "list-recents-opt", account, token, requestParams);

            return GetServerResponseAsync<ChangedListPager<RecentFileResult>>(uploadData, ct);
        }

        public Task<Pager<FileResult>> ListRecursive(string account, string token, FileId root, ListOptions options, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["root"] = Stringify(root);
            requestParams["options"] = Stringify(options);
            var uploadData = CreateUploadData("files", "list-recursive", account, token, requestParams);

            return GetServerResponseAsync<Pager<FileResult>>(uploadData, ct);
        }

        public Task<Pager<FileVersion>> ListRevisions(string account, string token, FileId id, ListOptions options, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["id"] = Stringify(id);
            requestParams["options"] = Stringify(options);
            var uploadData = CreateUploadData("files", "list-revisions", account, token, requestParams);

            return GetServerResponseAsync<Pager<FileVersion>>(uploadData, ct);
        }

        public Task<MakeFavoriteResult> MakeFavorite(string account, string token, FileId fileId, bool favorite, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["id"] = Stringify(fileId);
            requestParams["favorite"] = Stringify(favorite);

            var uploadData = CreateUploadData("files", "make-favorite", account, token, requestParams);

            return GetServerResponseAsync<MakeFavoriteResult>(uploadData, ct);
        }

        public Task MakeRecent(string account, string token, FileId fileId, string category, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            var metadata = new Dictionary<string, string>
            {
                {"file-category", category}
            };
            requestParams["id"] = Stringify(fileId);
            requestParams["metadata"] = Stringify(metadata);
            var uploadData = CreateUploadData("files", "make-recent", account, token, requestParams);

            return CallApi(uploadData, ct);
        }

        public Task<FileResult> MoveTo(string account, string token, FileId source, FileId destination, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["src"] = Stringify(source);
            requestParams["dst"] = Stringify(destination);
            var uploadData = CreateUploadData("files", "move-to", account, token, requestParams);

            return GetServerResponseAsync<FileResult>(uploadData, ct);
        }

        public Task<FileResult> MoveToAdvanced(string account, string token, FileId source, FileId destination, DeduplicateStrategy strategy, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["src"] = Stringify(source);
            requestParams["dst"] = Stringify(destination);
            requestParams["strategy"] = Stringify(strategy);
            var uploadData = CreateUploadData("files", "move-to-adv", account, token, requestParams);

            return GetServerResponseAsync<FileResult>(uploadData, ct);
        }

        public Task<FileResult> QuickFile(string account, string token, FileId parent, string name, string contentType, string content, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["parent"] = Stringify(parent);
            requestParams["name"] = Stringify(name);
            requestParams["content-type"] = Stringify(contentType);
            requestParams["content"] = Stringify(content);

            var uploadData = CreateUploadData("files", "quick-file", account, token, requestParams);

            return GetServerResponseAsync<FileResult>(uploadData, ct);
        }

        public Task<string> QuickFileRead(string account, string token, FileId fileId, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["id"] = Stringify(fileId);

            var uploadData = CreateUploadData("files", "quick-file-read", account, token, requestParams);

            return GetServerResponseAsync<string>(uploadData, ct);
        }

        public Task RemoveRecent(string account, string token, FileId fileId, string category, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["id"] = Stringify(fileId);
            requestParams["category"] = Stringify(category);

            var uploadData = CreateUploadData("files", "remove-recent", account, token, requestParams);

            return CallApi(uploadData, ct);
        }

        public Task<FileResult> RestoreRevision(string account, string token, FileId fileId, string revisionId, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["id"] = Stringify(fileId);
            requestParams["revision"] = Stringify(revisionId);
            var uploadData = CreateUploadData("files", "restore-revision", account, token, requestParams);

            return GetServerResponseAsync<FileResult>(uploadData, ct);
        }

        public async Task<string> SharePubliclyWithAccess(string account, string token, FileId fileId, ShareAccess access, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["access"] = Stringify(access);
            requestParams["id"] = Stringify(fileId);
            var uploadData = CreateUploadData("files", "share-publicly-with-access", account, token, requestParams);

            return await CallApi(uploadData, ct) as string;
        }

        public Task<StorageResult> Storage(string account, string token, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();

            var uploadData = CreateUploadData("files", "storage", account, token, requestParams);

            return GetServerResponseAsync<StorageResult>(uploadData, ct);
        }

        public Task<UrlAndRevision> UrlAndRevision(FileId id, string revision, System.Threading.CancellationToken ct)
        {
            var requestParams = CreateDownloadUrlParams(
                id, revision, FileStreamType);

            var uploadData = CreateUploadData("files", "url-and-revision", requestParams);

            return GetServerResponseAsync<UrlAndRevision>(uploadData, ct);
        }

        public Task<UrlAndRevision> UrlAndRevision(string account, string token, FileId id, string revision, System.Threading.CancellationToken ct)
        {
            return RetrieveDownloadUrlAndRevision(
                account, token, id, revision, FileStreamType, ct);
        }

        public Task<UrlRevisionAndSession> UrlRevisionAndSession(FileId id, string expectedFileRevision, System.Threading.CancellationToken ct, int maxCollabModelVersion, CollaborationMode collaborationMode)
        {
            var request = CreateOpenForCollaborationRequest(id, collaborationMode, expectedFileRevision, maxCollabModelVersion);

            var requestParams = new NameValueCollection();
            requestParams["request"] = Stringify(request);

            var uploadData = CreateUploadData("collaboration", "open", requestParams);

            return GetServerResponseAsync<UrlRevisionAndSession>(uploadData, ct);
        }

        public Task<UrlRevisionAndSession> UrlRevisionAndSession(string account, string token, FileId id, string expectedFileRevision, System.Threading.CancellationToken ct, int maxCollabModelVersion, CollaborationMode collaborationMode)
        {
            var request = CreateOpenForCollaborationRequest(id, collaborationMode, expectedFileRevision, maxCollabModelVersion);

            var requestParams = new NameValueCollection();
            requestParams["request"] = Stringify(request);

            var uploadData = CreateUploadData("collaboration", "open", account, token, requestParams);

            return GetServerResponseAsync<UrlRevisionAndSession>(uploadData, ct);
        }

        public Task<SyncFiles.FileSyncResult<FileResult>> CommitFileStream(string account, string token, SyncFiles.StreamCommitRequest request, System.Threading.CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("stream-commit-request", request);
            var uploadData = CreateUploadData("files-sync", "stream-commit", account, token, requestParams);

            return GetServerResponseAsync<SyncFiles.FileSyncResult<FileResult>>(uploadData, ct);
        }

        public Task<SyncFiles.FileSyncResult<FileResult>> Copy(string account, string token, SyncFiles.CopyRequest request, System.Threading.CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("copy-request", request);
            var uploadData = CreateUploadData("files-sync", "copy-file", account, token, requestParams);

            return GetServerResponseAsync<SyncFiles.FileSyncResult<FileResult>>(uploadData, ct);
        }

        public Task<SyncFiles.FileSyncResult<FileStreamCreateResult>> CreateStream(string account, string token, SyncFiles.StreamCreateSyncRequest request, System.Threading.CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("stream-create-request", request);
            var uploadData = CreateUploadData("files-sync", "stream-create", account, token, requestParams);

            return GetServerResponseAsync<SyncFiles.FileSyncResult<FileStreamCreateResult>>(uploadData, ct);
        }

        public Task<SyncFiles.FileSyncResult<bool>> Delete(string account, string token, SyncFiles.FileDeleteRequest request, System.Threading.CancellationToken ct)
 => 
            FilesSyncDeleteCore(account, token, "delete", request, ct);

        public Task<SyncFiles.FileSyncResult<bool>> DeleteToBin(string account, string token, SyncFiles.FileDeleteRequest request, System.Threading.CancellationToken ct)
 => FilesSyncDeleteCore(account, token, "delete-to-bin", request, ct);

        public Task<SyncFiles.FileSyncResult<Pager<FileResult>>> ListAll(string account, string token, ListOptions options, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["options"] = Stringify(options);
            var uploadData = CreateUploadData("files-sync", "list-all", account, token, requestParams);

            return GetServerResponseAsync<SyncFiles.FileSyncResult<Pager<FileResult>>>(uploadData, ct);
        }

        public Task<SyncFiles.FileSyncResult<Pager<FileResult>>> ListAllCalcHashes(string account, string token, ListOptions options, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["options"] = Stringify(options);
            var uploadData = CreateUploadData("files-sync", "list-all-calc-hashes", account, token, requestParams);

            return GetServerResponseAsync<SyncFiles.FileSyncResult<Pager<FileResult>>>(uploadData, ct);
        }

        public Task<SyncFiles.FileSyncResult<Pager<FileResult>>> ListSyncRecursive(string account, string token, FileId root, ListOptions options, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["root"] = Stringify(root);
            requestParams["options"] = Stringify(options);
            var uploadData = CreateUploadData("files-sync", "list-recursive", account, token, requestParams);

            return GetServerResponseAsync<SyncFiles.FileSyncResult<Pager<FileResult>>>(uploadData, ct);
        }

        public Task<SyncFiles.FileSyncResult<FileResult>> Mkdir(string account, string token, SyncFiles.MkDirRequest request, System.Threading.CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("mkdir-request", request);
            var uploadData = CreateUploadData("files-sync", "mkdir", account, token, requestParams);

            return GetServerResponseAsync<SyncFiles.FileSyncResult<FileResult>>(uploadData, ct);
        }

        public Task<SyncFiles.FileSyncResult<FileResult>> MoveTo(string account, string token, SyncFiles.MoveToRequest request, System.Threading.CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("move-to-request", request);
            var uploadData = CreateUploadData("files-sync", "move-to", account, token, requestParams);

            return GetServerResponseAsync<SyncFiles.FileSyncResult<FileResult>>(uploadData, ct);
        }

        public Task<SyncFiles.FileSyncResult<FileDetails[]>> MultiFileDetails(string account, string token, FileId[] ids, System.Threading.CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("ids", ids);
            var uploadData = CreateUploadData("files-sync", "multi-details", account, token, requestParams);

            return GetServerResponseAsync<SyncFiles.FileSyncResult<FileDetails[]>>(uploadData, ct);
        }

        public Task<SyncFiles.FileSyncResult<FileResult>> QuickFile(string account, string token, SyncFiles.QuickFileRequest request, System.Threading.CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("quick-file-request", request);
            var uploadData = CreateUploadData("files-sync", "quick-file", account, token, requestParams);

            return GetServerResponseAsync<SyncFiles.FileSyncResult<FileResult>>(uploadData, ct);
        }

        public Task<SyncFiles.FileSyncResult<FileResult>> Rename(string account, string token, SyncFiles.FileRenameRequest request, System.Threading.CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("file-rename-request", request);
            var uploadData = CreateUploadData("files-sync", "rename", account, token, requestParams);

            return GetServerResponseAsync<SyncFiles.FileSyncResult<FileResult>>(uploadData, ct);
        }

        public Task<SyncFiles.FileSyncResult<UrlAndRevisionResult>> UrlAndRevisionAdvanced(string account, string token, SyncFiles.UrlAndRevisionAdvRequest request, System.Threading.CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("url-request", request);
            var uploadData = CreateUploadData("files-sync", "url-and-revision-adv", account, token, requestParams);

            return GetServerResponseAsync<SyncFiles.FileSyncResult<UrlAndRevisionResult>>(uploadData, ct);
        }

        public Task<long> WriteOpsCount(string account, string token, System.Threading.CancellationToken ct)
        {
            var uploadData = CreateUploadData("files-sync", "write-ops-count", account, token, null);

            return GetServerResponseAsync<long>(uploadData, ct);
        }

        public Task<ExtendSubscriptionResult> ExtendMicrosoftSubscription(string account, string token, MicrosoftStoreSubscriptionInfo subscriptionToCancel, MicrosoftStoreSubscriptionInfo subscriptionToExtend, int days, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(3);
            requestParams["subscription-to-cancel"] = Stringify(subscriptionToCancel);
            requestParams["subscription-to-extend"] = Stringify(subscriptionToExtend);
            requestParams["num-days"] = Stringify(days);

            var uploadData = CreateUploadData(PaymentsPath, "extend-microsoft-subscription", account, token, requestParams);

            return GetServerResponseAsync<ExtendSubscriptionResult>(uploadData, ct);
        }

        public async Task<Dictionary<string, InAppStatus>> CanOfferPricingPlans(string account, string token, IEnumerable<string> inAppItems, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["request"] = Stringify(new StatusesRequest { InAppItems = inAppItems.ToArray() });
            var uploadData = string.IsNullOrEmpty(account) || string.IsNullOrEmpty(token)
                ? CreateUploadData(PaymentsPath, "can-offer-pricing-plans", requestParams)
                : CreateUploadData(PaymentsPath, "can-offer-pricing-plans", account, token, requestParams);

            return (await GetServerResponseAsync<InAppsStatuses>(uploadData, ct)).Statuses;
        }

        public Task<List<ChannelProductActivation>> GetChannelProducts(CancellationToken ct)
        {
            var uploadData = CreateUploadData(PaymentsPath, "get-channel-products", null);

            return GetServerResponseAsync<List<ChannelProductActivation>>(uploadData, ct);
        }

        public Task<List<ChannelProductActivation>> GetChannelProducts(string account, string token, CancellationToken ct)
        {
            var uploadData = CreateUploadData(PaymentsPath, "get-channel-products", account, token, null);

            return GetServerResponseAsync<List<ChannelProductActivation>>(uploadData, ct);
        }

        public Task<ExtendedFeaturesResult> GetExtendedFeatures(IEnumerable<string> productFeatures, string[] subKeys, CancellationToken ct)
        {
            var requestParams = GetExtendedFeaturesParams(productFeatures, subKeys);

            var uploadData = CreateUploadData(PaymentsPath, "get-extended-features", requestParams);

            return GetServerResponseAsync<ExtendedFeaturesResult>(uploadData, ct);
        }

        public Task<ExtendedFeaturesResult> GetExtendedFeatures(string account, string token, IEnumerable<string> productFeatures, string[] subKeys, CancellationToken ct)
        {
            var requestParams = GetExtendedFeaturesParams(productFeatures, subKeys);

            var uploadData = CreateUploadData(PaymentsPath, "get-extended-features", account, token, requestParams);

            return GetServerResponseAsync<ExtendedFeaturesResult>(uploadData, ct);
        }

        public Task<FeaturesResult> GetFeaturesInapp(string inappId, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["inappid"] = Stringify(inappId);
            var uploadData = CreateUploadData(PaymentsPath, "get-features-inapp", requestParams);

            return GetServerResponseAsync<FeaturesResult>(uploadData, ct);
        }

        public Task<SavePaymentResult> SavePayment(Payment payment, CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["nozip"] = Stringify(true);
            requestParams["payment"] = Stringify(payment);
            var uploadData = CreateUploadData(PaymentsPath, "save-payment", requestParams);

            return GetServerResponseAsync<SavePaymentResult>(uploadData, ct);
        }

        public Task<CelloJwtResult> GenerateCelloJwt(string account, string token, string productUserId, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection(1)
            {
                ["product-user-id"] = Stringify(productUserId),
            };

            var uploadData = CreateUploadData("profile", "generate-cello-jwt", account, token, requestParams);

            return GetServerResponseAsync<CelloJwtResult>(uploadData, ct);
        }

        public async Task<ReviewLinkResult> GenerateReviewLink(string account, string token, string provider, string redirectUrl, System.Threading.CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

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
                    })
            };

            var uploadData = CreateUploadData("profile", "generate-review-link", account, token, requestParams);

            var result = await GetServerResponseAsync<ReviewLinkResult>(uploadData,
                cancellationToken);

            if (result == null || !IsHttpReviewUrl(result.Url))
            {
                throw new BadResponseException(Stringify(result));
            }

            return result;
        }

        public Task<string> GetMarketingConsent(string account, string token)
        {
            var uploadData = CreateUploadData("profile", "get-marketing-consent", account, token, null);

            return GetServerResponseAsync<string>(uploadData, CancellationToken.None);
        }

        public Task<UserReviewResult> GetUserReview(string account, string token, string provider, System.Threading.CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var wireProvider = ToWireReviewProvider(provider);

            var requestParams = new NameValueCollection
            {
                ["user-review-request"] = Stringify(
                    new Dictionary<string, string> { ["provider"] = wireProvider })
            };

            var uploadData = CreateUploadData("profile", "get-user-review", account, token, requestParams);

            return GetServerResponseAsync<UserReviewResult>(uploadData,
                cancellationToken);
        }

        public Task SaveMeta(string account, string token, System.Collections.Generic.Dictionary<string, string> meta, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection();
            requestParams["meta"] = Stringify(meta);
            var uploadData = CreateUploadData("profile", "save-meta", account, token, requestParams);

            return CallApi(uploadData, ct);
        }

        public async Task SetPassword(string newPass, string account, string token, System.Threading.CancellationToken ct)
        {
            var requestParams = new NameValueCollection(2)
            {
                ["new"] = Stringify(newPass),
            };

            var uploadData = CreateUploadData("profile", "set-password", account, token, requestParams);

            await CallApi(uploadData, ct);
        }

        public Task UpdateMarketingConsent(bool enable, string account, string token)
        {
            var requestParams = new NameValueCollection(1)
            {
                ["status"] = Stringify(enable ? "yes" : "no"),
            };

            var uploadData = CreateUploadData("profile", "update-marketing-consent", account, token, requestParams);

            return CallApi(uploadData, CancellationToken.None);
        }

        public Task<CreateSubscriptionWithKeyResult> CreateSubscriptionWithKeyRequest(SubscriptionWithKeyRequest request, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(1);
            requestParams["request"] = Stringify(request);
            var uploadData = CreateUploadData("subscriptions", "create-subscription-with-key-request", requestParams);

            return GetServerResponseAsync<CreateSubscriptionWithKeyResult>(uploadData, ct);
        }

        public Task<CreateSubscriptionWithKeyResult> CreateSubscriptionWithKeyRequest(string account, string token, SubscriptionWithKeyRequest request, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(1);
            requestParams["request"] = Stringify(request);
            var uploadData = CreateUploadData("subscriptions", "create-subscription-with-key-request", account, token, requestParams);
            
            return GetServerResponseAsync<CreateSubscriptionWithKeyResult>(uploadData, ct);
        }

        public Task<bool> IsTrialConsumed(string inApp, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(1)
            {
                ["inapp"] = Stringify(inApp),
            };
            var uploadData = CreateUploadData("subscriptions", "is-trial-consumed", requestParams);
            return GetServerResponseAsync<bool>(uploadData, ct);
        }

        public Task<bool> IsTrialConsumed(string account, string inApp, string token, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(1)
            {
                ["inapp"] = Stringify(inApp),
            };
            var uploadData = CreateUploadData("subscriptions", "is-trial-consumed", account, token, requestParams);
            return GetServerResponseAsync<bool>(uploadData, ct);
        }

        public Task<KeyValidationResponse> ValidateKey(string activationKey, CancellationToken ct)
        {
            var requestParams = new NameValueCollection(1);
            requestParams["key"] = Stringify(activationKey);
            var uploadData = CreateUploadData("subscriptions", "validate-key", requestParams);

            return GetServerResponseAsync<KeyValidationResponse>(uploadData, ct);
        }


        private NameValueCollection GetExtendedFeaturesParams(
            IEnumerable<string> features,
            string[] subKey)
        {
            var extendedFeaturesRequest = new
            {
                product = "GALREREX_NOW",
                subKeys = subKey,
                features = features.ToArray()
            };

            return new NameValueCollection(1) 
            {
                ["extended-features-request"] = Stringify(extendedFeaturesRequest)
            };
        }

        private NameValueCollection CreateIdentityInfoUploadData(string id)
        {
            var requestParams = new NameValueCollection(1);
            requestParams["id"] = Stringify(id);
            return CreateUploadData("auth", "identity-info", requestParams);
        }

        private Task<SyncFiles.FileSyncResult<bool>> FilesSyncDeleteCore(string account, string token, 
            string methodName, SyncFiles.FileDeleteRequest request, CancellationToken ct)
        {
            var requestParams = CreateSingleParamNameValueCollection("file-delete-request", request);
            var uploadData = CreateUploadData("files-sync", methodName, account, token, requestParams);

            return GetServerResponseAsync<SyncFiles.FileSyncResult<bool>>(uploadData, ct);
        }

        private Task<UrlAndRevision> RetrieveDownloadUrlAndRevision(
            string account, string token, FileId id, string revision, string type, CancellationToken ct)
        {
            var requestParams = CreateDownloadUrlParams(id, revision, type);

            var uploadData = CreateUploadData("files", "url-and-revision", account, token, requestParams);

            return GetServerResponseAsync<UrlAndRevision>(uploadData, ct);
        }

        private NameValueCollection CreateSingleParamNameValueCollection<T>(string paramName, T request) =>
            new NameValueCollection { [paramName] = Stringify(request) };

        // The request's fields, as the server reads them.
        private object CreateOpenForCollaborationRequest(FileId id,
            CollaborationMode collaborationMode, string expectedRevision, int maxCollabModelVersion) =>
            new
            {
                id,
                mode = collaborationMode.ToString(),
                revision = expectedRevision,
                timestamp = UnixTimeConverter.ToUnixTimestamp(DateTime.UtcNow),
                collabModelVersion = maxCollabModelVersion
            };

        private NameValueCollection CreateDownloadUrlParams(FileId id, string revision, string type)
        {
            const string expires = "expires";

            var requestParams = new NameValueCollection
            {
                ["id"] = Stringify(id),
                ["revision"] = Stringify(revision),
                ["type"] = Stringify(type),
            };

            var expiresTimeStamp = UnixTimeConverter.ToUnixTimestamp(DateTime.UtcNow.AddDays(1));
            requestParams[expires] = expiresTimeStamp.ToString();

            return requestParams;
        }

        private Task<FileResult> CommitStream(
            string account, string token, string fileAccount, string fileId, string revision, string streamType,
            CancellationToken ct)
        {
            var fileObj = CreateFileId(fileId, fileAccount);

            var requestParams = new NameValueCollection();
            requestParams["id"] = Stringify(fileObj);
            requestParams["revision"] = Stringify(revision);
            requestParams["stream-type"] = Stringify(streamType);

            var uploadData = CreateUploadData("files", "stream-commit", account, token, requestParams);

            return GetServerResponseAsync<FileResult>(uploadData, ct);
        }

        private static bool IsHttpReviewUrl(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri)
                   && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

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
        /// As GetServerResponseAsync, but a reply with no "result" gives the type's default.
        /// </summary>
        private async Task<T> GetOptionalServerResponseAsync<T>(NameValueCollection parameters, CancellationToken ct)
        {
            return await CallApi(parameters, ct).ConfigureAwait(false) is JToken result ? result.ToObject<T>(Newtonsoft.Json.JsonSerializer.Create(SystemTextJsonContractResolver.Settings)) : default;
        }

        private async Task<WebHeaderCollection> GetServerResponseHeadersAsync(NameValueCollection parameters, CancellationToken ct)
        {
            using (var client = new WebClient())
            {
                var responseStr = await GetResponseStringAsync(client, parameters, ct).ConfigureAwait(false);
                CheckForErrorAndThrow(JObject.Parse(responseStr), parameters["path"] + "/" + parameters["command"]);
                return client.ResponseHeaders;
            }
        }
    }
}
