// Stand-in for the account service's server (BrivoVia): an outside service, not rebuilt. It listens on
// 127.0.0.1 and answers the suite's clients (MiraLor.BrivoVia.BrivoViaAPI, OfficeSuite.BrivoVia.Contracts.EldaNixsApi)
// in the service's form: a posted form (path, command, account, tkn and the call's parameters as JSON) answered
// with {"result": "<JSON>"} or {"code": "<error>"}.
// With no settings it holds no account: every call that names an identity (sign-in, sign-up, password reset,
// code exchange) is answered with the service's error "identityNotFound", every other call (the applications
// API's translations too, in that API's own error form) with "invalidToken", as no session exists.
// With its settings file it signs in the one user written there (its e-mail and password; another password is
// refused with "passwordDoesNotMatch", another identity with "identityNotFound"), signs that user in again by a
// token that it issued and that was not signed out (sign-in-by-token, with the account id; another token is refused
// with "invalidToken"), keeping the tokens in the drive's state file so that they outlive a restart, answers that
// user's plan as free, and serves the drive's calls (list, details, upload, download, delete, rename, move, copy, quota, versions, and the public share, which its records give) from a
// folder of its own (see Drive). Any other call of a signed-in user is answered "clientError".
// With its settings it also stands in for two outside services on its address: the push service's subscribe call
// (/v2/subscribe/..., long-polled by the PubNub stand-in, see Drive.Subscribe) and the tag manager's container download
// (/tagmanager/<container>.zip, see Rules).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrivoViaServer
{
    /// <summary>
    /// The stand-in's settings file (JSON): its address, the one account it signs in and the folder of its drive,
    /// relative to the settings file, with the drive's quota in bytes. The tag manager's rules are TagManager.json beside it.
    /// </summary>
    public sealed class Settings
    {
        public string Url { get; set; }
        public string Account { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string Folder { get; set; }
        public long Quota { get; set; }
        [JsonIgnore]
        public string Rules { get; private set; }

        public static Settings Load(string path)
        {
            var settings = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(path));
            settings.Folder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), settings.Folder ?? "drive");
            settings.Rules = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), "TagManager.json");
            return settings;
        }
    }

    public sealed class AccountServiceStandIn : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Settings settings;
        private readonly Drive drive;
        /// <summary>The exchange codes issued, each bound to the session token that asked for it.</summary>
        private readonly Dictionary<string, string> exchangeCodes = new Dictionary<string, string>();

        /// <summary>
        /// A stand-in with no account, on a free port.
        /// </summary>
        public AccountServiceStandIn() : this(null)
        {
        }

        public AccountServiceStandIn(Settings settings)
        {
            this.settings = settings;
            Url = settings?.Url ?? FreeUrl();
            if (settings != null)
            {
                drive = new Drive(settings.Folder, settings.Account, Url, settings.Quota);
            }

            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>
        /// The API address to give the client.
        /// </summary>
        public string Url { get; }

        public void Dispose() => listener.Close();

        private static string FreeUrl()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            return url;
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }

                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            int status = 200;
            byte[] body;
            try
            {
                if (drive != null && path.StartsWith("/upload/"))
                {
                    drive.Receive(path.Substring("/upload/".Length), context.Request.InputStream);
                    body = new byte[0];
                }
                else if (drive != null && path.StartsWith("/download/"))
                {
                    string[] parts = path.Substring("/download/".Length).Split('/');
                    body = drive.Download(parts[0], parts[1]);
                    status = body == null ? 404 : 200;
                    body = body ?? new byte[0];
                }
                else if (drive != null && path.StartsWith("/v2/subscribe/"))
                {
                    string after = context.Request.QueryString["tt"];
                    body = Encoding.UTF8.GetBytes(drive.Subscribe(after == null ? (long?)null : long.Parse(after)).ToString(Formatting.None));
                }
                else if (drive != null && path.StartsWith("/tagmanager/"))
                {
                    body = Rules(context.Response, context.Request.HttpMethod == "HEAD");
                }
                else
                {
                    var form = Form(new StreamReader(context.Request.InputStream).ReadToEnd());
                    body = Encoding.UTF8.GetBytes(path.Contains("/translate/") ? TranslationAnswer(form) : Answer(form).ToString(Formatting.None));
                }
            }
            catch (Exception e)
            {
                status = 500;
                body = Encoding.UTF8.GetBytes(e.Message);
            }

            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.KeepAlive = false;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>
        /// The tag manager's container that the updater downloads (089's TagManagerPeriodicDownloaderCreator, from its
        /// TagManagerUrl): the rules file zipped, with its version and the zip's MD5 in the headers that the download reads.
        /// </summary>
        private byte[] Rules(HttpListenerResponse response, bool head)
        {
            string json = File.ReadAllText(settings.Rules);
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(archive.CreateEntry("TagManager.json").Open()))
                writer.Write(json);
            byte[] bytes = zip.ToArray();
            response.Headers["x-goog-meta-containerversionid"] = (string)JObject.Parse(json)["containerVersionId"];
            using (var md5 = MD5.Create())
                response.Headers["x-goog-hash"] = "md5=" + Convert.ToBase64String(md5.ComputeHash(bytes));
            return head ? new byte[0] : bytes;
        }

        /// <summary>
        /// The applications API (translations, under /translate) answers in its own error form; it is not served.
        /// </summary>
        private string TranslationAnswer(Dictionary<string, string> form)
        {
            string code = HasSession(form) ? "clientError" : "invalidToken";
            return "{\"error\":\"" + code + "\",\"message\":\"No session exists.\"}";
        }

        private JObject Answer(Dictionary<string, string> form)
        {
            form.TryGetValue("path", out string path);
            form.TryGetValue("command", out string command);
            try
            {
                if (path == "auth" || path == "connect")
                {
                    return Identity(command, form);
                }

                if (!HasSession(form))
                {
                    return Error("invalidToken");
                }

                if (path == "files-sync")
                {
                    return Result(drive.Sync(command, Json(form, SyncRequestName(command))));
                }

                switch (path + "/" + command)
                {
                    case "profile/refresh-access":
                        return Result(LoginData(form["tkn"]));
                    case "profile/sign-out":
                        drive.Revoke(form["tkn"]);
                        return new JObject();
                    case "payments/get-extended-features":
                        return Result(new JObject
                        {
                            ["user"] = new JObject { ["status"] = "no", ["features"] = new JObject() },
                            ["keys"] = new JObject(),
                            ["subscriptions"] = new JArray(),
                        });
                    case "payments/get-channel-products":
                        return Result(new JArray());
                    case "files/storage":
                        return Result(drive.Storage());
                    case "files/details":
                        JObject details = drive.Details((string)Json(form, "id")["key"]);
                        details["ownerProfile"] = new JObject { ["id"] = settings.Account, ["name"] = settings.Name, ["email"] = settings.Email };
                        return Result(details);
                    case "files/list-revisions":
                        return Result(drive.Revisions((string)Json(form, "id")["key"]));
                    case "files/restore-revision":
                        return Result(drive.Restore((string)Json(form, "id")["key"], (string)Json(form, "revision")));
                    case "files/share-publicly-with-access":
                        string link = drive.Share((string)Json(form, "id")["key"], (string)Json(form, "access"));
                        return link == null ? new JObject() : Result(link);
                    case "profile/issue-xchange-code":
                        string code = Guid.NewGuid().ToString("N");
                        lock (exchangeCodes) exchangeCodes[code] = form["tkn"];
                        return Result(code);
                    default:
                        return Error("clientError");
                }
            }
            catch (DriveException e)
            {
                return Error(e.Code);
            }
        }

        /// <summary>
        /// The calls that name an identity: only the settings' user is known, by its e-mail and password, or by its
        /// account id and a token that was issued to it.
        /// </summary>
        private JObject Identity(string command, Dictionary<string, string> form)
        {
            if (settings != null && command == "sign-in-by-token" && (string)Json(form, "id") == settings.Account)
            {
                string issued = (string)Json(form, "token");
                return drive.Issued(issued) ? Result(LoginData(issued)) : Error("invalidToken");
            }

            bool known = settings != null && string.Equals((string)Json(form, "id"), settings.Email, StringComparison.OrdinalIgnoreCase);
            if (known && command == "identity-info")
            {
                return Result(new JObject { ["custom"] = true, ["facebook"] = false, ["google"] = false, ["verified"] = true });
            }

            if (known && command == "sign-in")
            {
                if ((string)Json(form, "password") != settings.Password)
                {
                    return Error("passwordDoesNotMatch");
                }

                string token = Guid.NewGuid().ToString("N");
                drive.Issue(token);
                return Result(LoginData(token));
            }

            return Error("identityNotFound");
        }

        private JObject LoginData(string token) => new JObject
        {
            ["token"] = token,
            ["accountId"] = settings.Account,
            ["expiresInMs"] = (long)TimeSpan.FromDays(1).TotalMilliseconds,
            ["verified"] = true,
            ["profile"] = new JObject { ["email"] = settings.Email, ["name"] = settings.Name, ["currentAlias"] = settings.Email, ["hasEmail"] = true },
        };

        private bool HasSession(Dictionary<string, string> form)
        {
            if (settings == null || !form.TryGetValue("tkn", out string token) || !form.TryGetValue("account", out string account))
            {
                return false;
            }

            return account == settings.Account && drive.Issued(token);
        }

        /// <summary>
        /// The one parameter that each drive call sends its request in.
        /// </summary>
        private static string SyncRequestName(string command)
        {
            switch (command)
            {
                case "list-all":
                case "list-all-calc-hashes": return "options";
                case "stream-create": return "stream-create-request";
                case "stream-commit": return "stream-commit-request";
                case "mkdir": return "mkdir-request";
                case "delete":
                case "delete-to-bin": return "file-delete-request";
                case "rename": return "file-rename-request";
                case "move-to": return "move-to-request";
                case "copy-file": return "copy-request";
                case "multi-details": return "ids";
                case "url-and-revision-adv": return "url-request";
                default: return null;
            }
        }

        private static JToken Json(Dictionary<string, string> form, string name) =>
            name != null && form.TryGetValue(name, out string value) ? JToken.Parse(value) : null;

        private static JObject Result(JToken result) => new JObject { ["result"] = result.ToString(Formatting.None) };

        private static JObject Error(string code) => new JObject { ["code"] = code };

        private static Dictionary<string, string> Form(string form)
        {
            var fields = new Dictionary<string, string>();
            foreach (string pair in form.Split('&'))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                if (parts.Length == 2)
                    fields[WebUtility.UrlDecode(parts[0])] = WebUtility.UrlDecode(parts[1]);
            }
            return fields;
        }
    }
}
