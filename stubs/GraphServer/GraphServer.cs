// Stand-in for Microsoft's Graph service, an outside service that is not rebuilt. It serves one mailbox over HTTP on
// 127.0.0.1, on a port of its own, under /v1.0/me, with only the calls that the suite's Microsoft 365 (Graph) account makes:
// the mail folders (the well-known ones that every mailbox has, and those made in it) and their messages, kept as MIME;
// sending (a copy goes to Sent Items); the calendars and their events and the contact folders and their contacts, kept as
// they are posted and patched. A request whose bearer token is not the mailbox's is refused as Graph refuses it (401,
// InvalidAuthenticationToken). The account is pointed at it through its server address, Url.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MimeKit;
using Newtonsoft.Json.Linq;

namespace GraphServer
{
    public sealed class GraphStandIn : IDisposable
    {
        private static readonly string[] WellKnownMailFolders = { "inbox", "drafts", "sentitems", "deleteditems", "junkemail", "outbox" };
        private static readonly Dictionary<string, string> MailFolderNames = new Dictionary<string, string>
        {
            ["inbox"] = "Inbox", ["drafts"] = "Drafts", ["sentitems"] = "Sent Items", ["deleteditems"] = "Deleted Items", ["junkemail"] = "Junk Email", ["outbox"] = "Outbox",
        };

        private readonly HttpListener listener = new HttpListener();
        private readonly object gate = new object();
        private readonly string address;
        private readonly Dictionary<string, string> wellKnownIds = new Dictionary<string, string>();
        // Every item by id, with the kind and the folder that it is in.
        private readonly Dictionary<string, (string Kind, string Parent, JObject Item)> items = new Dictionary<string, (string, string, JObject)>();
        private readonly Dictionary<string, byte[]> mime = new Dictionary<string, byte[]>();
        private int lastId;

        public GraphStandIn(string address, string accessToken)
        {
            this.address = address;
            AccessToken = accessToken;
            string root = Add("mailFolder", null, new JObject { ["displayName"] = "Top of Information Store" });
            wellKnownIds["msgfolderroot"] = root;
            foreach (string name in WellKnownMailFolders)
                wellKnownIds[name] = Add("mailFolder", root, new JObject { ["displayName"] = MailFolderNames[name] });
            Add("calendar", null, new JObject { ["name"] = "Calendar", ["isDefaultCalendar"] = true, ["canEdit"] = true });
            Add("contactFolder", null, new JObject { ["displayName"] = "Contacts" });

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string prefix = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            Url = prefix + "v1.0";
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>
        /// The service's address (its version root), which the account's server address names.
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// The token that the mailbox's requests must bear.
        /// </summary>
        public string AccessToken { get; set; }

        public void Dispose() => listener.Close();

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }

                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }

                int status;
                object answer;
                if (context.Request.Headers["Authorization"] != "Bearer " + AccessToken)
                    (status, answer) = Error(401, "InvalidAuthenticationToken", "Access token is empty or invalid.");
                else
                {
                    try
                    {
                        lock (gate)
                            (status, answer) = Handle(context.Request.HttpMethod, context.Request.Url.AbsolutePath, body);
                    }
                    catch (Exception e)
                    {
                        (status, answer) = Error(400, "BadRequest", e.Message);
                    }
                }

                byte[] output = answer is byte[] bytes ? bytes : answer == null ? new byte[0] : Encoding.UTF8.GetBytes(answer.ToString());
                context.Response.StatusCode = status;
                context.Response.ContentType = answer is byte[] ? "message/rfc822" : "application/json";
                context.Response.ContentLength64 = output.Length;
                context.Response.OutputStream.Write(output, 0, output.Length);
                context.Response.Close();
            }
        }

        private static (int, object) Error(int status, string code, string message)
            => (status, new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message } });

        private static (int, object) NotFound() => Error(404, "ErrorItemNotFound", "The specified object was not found in the store.");

        private (int, object) Handle(string method, string path, byte[] body)
        {
            string[] s = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            if (s.Length < 2 || s[0] != "v1.0" || s[1] != "me")
                return NotFound();
            s = s.Skip(2).ToArray();
            string route = method + " " + string.Join("/", s.Select((segment, i) => i % 2 == 1 ? "{}" : segment));
            string id = s.Length > 1 ? Resolve(s[1]) : null;

            switch (route)
            {
                case "GET ":
                    return (200, new JObject { ["id"] = "me", ["mail"] = address, ["userPrincipalName"] = address, ["displayName"] = address });
                case "GET mailFolders":
                    return List("mailFolder", wellKnownIds["msgfolderroot"]);
                case "GET mailFolders/{}/childFolders":
                    return List("mailFolder", id);
                case "POST mailFolders/{}/childFolders":
                    return Created(Add("mailFolder", id, JObject.Parse(Encoding.UTF8.GetString(body))));
                case "GET mailFolders/{}/messages":
                    return List("message", id);
                case "POST mailFolders/{}/messages":
                    return Created(AddMessage(id, body, false));
                case "POST sendMail":
                    AddMessage(wellKnownIds["sentitems"], body, true);
                    return (202, null);
                case "GET messages/{}/$value":
                    return mime.TryGetValue(id, out byte[] content) ? (200, content) : NotFound();
                case "POST messages/{}/move":
                    // The action's parameter is named DestinationId; Graph reads names in any case.
                    string destination = Resolve((string)JObject.Parse(Encoding.UTF8.GetString(body)).GetValue("destinationId", StringComparison.OrdinalIgnoreCase));
                    if (!items.TryGetValue(id, out var moved) || !items.ContainsKey(destination))
                        return NotFound();
                    // A moved message gets a new id in its new folder.
                    string newId = Add("message", destination, moved.Item);
                    mime[newId] = mime[id];
                    Remove(id);
                    return Created(newId);
                case "GET calendars":
                    return List("calendar", null);
                case "POST calendars":
                    return Created(Add("calendar", null, JObject.Parse(Encoding.UTF8.GetString(body))));
                case "GET calendars/{}/events":
                    return List("event", id);
                case "POST calendars/{}/events":
                    return Created(Add("event", id, JObject.Parse(Encoding.UTF8.GetString(body))));
                case "GET contactFolders":
                    return List("contactFolder", null);
                case "POST contactFolders":
                    return Created(Add("contactFolder", null, JObject.Parse(Encoding.UTF8.GetString(body))));
                case "GET contactFolders/{}/contacts":
                    return List("contact", id);
                case "POST contactFolders/{}/contacts":
                    return Created(Add("contact", id, JObject.Parse(Encoding.UTF8.GetString(body))));
            }

            // The calls on one item of a kind: read, change (what is posted is merged into it) and delete.
            string kind = s.Length == 2 ? s[0] switch
            {
                "mailFolders" => "mailFolder", "messages" => "message", "calendars" => "calendar",
                "events" => "event", "contactFolders" => "contactFolder", "contacts" => "contact", _ => null,
            } : null;
            if (kind == null || !items.TryGetValue(id, out var found) || found.Kind != kind)
                return NotFound();
            switch (method)
            {
                case "GET":
                    return (200, Json(id));
                case "PATCH":
                    found.Item.Merge(JObject.Parse(Encoding.UTF8.GetString(body)), new Newtonsoft.Json.Linq.JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                    Stamp(found.Item);
                    return (200, Json(id));
                case "DELETE":
                    Remove(id);
                    return (204, null);
                default:
                    return Error(405, "ErrorInvalidRequest", "The method is not allowed.");
            }
        }

        private string Resolve(string id) => wellKnownIds.TryGetValue(id.ToLowerInvariant(), out string known) ? known : id;

        private string Add(string kind, string parent, JObject posted)
        {
            string id = kind + "-" + (++lastId);
            var item = (JObject)posted.DeepClone();
            item["createdDateTime"] = DateTime.UtcNow.ToString("o");
            if (kind == "event")
                item["iCalUId"] = ICalUId(item);
            Stamp(item);
            items[id] = (kind, parent, item);
            return id;
        }

        /// <summary>
        /// An event's iCalendar UID is its GlobalObjectId in hex: the one that the client gave (a MAPI property set on the
        /// event), or one that the server makes (the class marker, then a new id).
        /// </summary>
        private static string ICalUId(JObject item)
        {
            JToken given = item["singleValueExtendedProperties"]?.FirstOrDefault(p => (string)p["id"] == "Binary {6ED8DA90-450B-101B-98DA-00AA003F1305} Id 0x0003");
            item.Remove("singleValueExtendedProperties");
            byte[] goid = given != null
                ? Convert.FromBase64String((string)given["value"])
                : new byte[] { 0x04, 0x00, 0x00, 0x00, 0x82, 0x00, 0xE0, 0x00, 0x74, 0xC5, 0xB7, 0x10, 0x1A, 0x82, 0xE0, 0x08 }
                    .Concat(new byte[20]).Concat(BitConverter.GetBytes(16)).Concat(Guid.NewGuid().ToByteArray()).ToArray();
            return BitConverter.ToString(goid).Replace("-", "");
        }

        private static void Stamp(JObject item)
        {
            item["changeKey"] = Guid.NewGuid().ToString("N");
            item["lastModifiedDateTime"] = DateTime.UtcNow.ToString("o");
        }

        /// <summary>
        /// A message posted in MIME (base64, as Graph takes it); a sent message's copy is read.
        /// </summary>
        private string AddMessage(string folderId, byte[] body, bool isRead)
        {
            if (!items.ContainsKey(folderId))
                throw new ArgumentException("The destination folder does not exist.");
            byte[] content = Convert.FromBase64String(Encoding.ASCII.GetString(body));
            MimeMessage message = MimeMessage.Load(new MemoryStream(content));
            string id = Add("message", folderId, new JObject
            {
                ["subject"] = message.Subject,
                ["internetMessageId"] = "<" + message.MessageId + ">",
                ["receivedDateTime"] = DateTime.UtcNow.ToString("o"),
                ["isRead"] = isRead,
                ["flag"] = new JObject { ["flagStatus"] = "notFlagged" },
            });
            mime[id] = content;
            return id;
        }

        private void Remove(string id)
        {
            foreach (string child in items.Where(i => i.Value.Parent == id).Select(i => i.Key).ToList())
                Remove(child);
            items.Remove(id);
            mime.Remove(id);
        }

        private JObject Json(string id)
        {
            var (kind, parent, item) = items[id];
            var json = (JObject)item.DeepClone();
            json["id"] = id;
            if (kind is "mailFolder" or "message" or "contact" or "contactFolder")
                json["parentFolderId"] = parent;
            return json;
        }

        private (int, object) List(string kind, string parent)
            => (200, new JObject { ["value"] = new JArray(items.Where(i => i.Value.Kind == kind && i.Value.Parent == parent).Select(i => Json(i.Key))) });

        private (int, object) Created(string id) => (201, Json(id));
    }
}
