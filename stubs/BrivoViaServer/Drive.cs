// The stand-in's drive (see BrivoViaServer.cs): the account's files are the files and folders of a folder of
// its own, so a file put there is on the drive and one uploaded is written there. Its bookkeeping (each entry's
// key, revisions, write-operation stamp and public share, the account's write-operation count and the session tokens
// that the service issued) is kept beside that folder, in "<folder>.state", with the contents of the revisions that an
// upload or a restore replaced. A change made
// in the folder itself is found at the next call, or within a second while a push subscriber waits, and counts as one
// write operation, as the service's own do. Each write operation is published to the push subscribers (Subscribe) as
// the service's push message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrivoViaServer
{
    public sealed class DriveException : Exception
    {
        public DriveException(string code) : base(code) => Code = code;

        public string Code { get; }
    }

    public sealed class Drive
    {
        private readonly string root;
        private readonly string stateFolder;
        private readonly string account;
        private readonly string url;
        private readonly long quota;
        private readonly Dictionary<string, (string Key, string Parent, string Name)> uploads = new Dictionary<string, (string, string, string)>();
        /// <summary>The push messages published since the stand-in started, each with its write-operation count.</summary>
        private readonly List<(long Count, JObject Message)> published = new List<(long, JObject)>();
        private State state;

        /// <summary>
        /// A quota of 0 or less leaves the drive unlimited.
        /// </summary>
        public Drive(string root, string account, string url, long quota)
        {
            this.quota = quota > 0 ? quota : long.MaxValue;
            this.root = Path.GetFullPath(root);
            this.account = account;
            this.url = url;
            stateFolder = this.root.TrimEnd(Path.DirectorySeparatorChar) + ".state";
            Directory.CreateDirectory(this.root);
            Directory.CreateDirectory(Path.Combine(stateFolder, "uploads"));
            string index = Path.Combine(stateFolder, "index.json");
            state = File.Exists(index) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(index)) : new State();
        }

        /// <summary>
        /// The files-sync calls: each answers its result with the account's write-operation count after it.
        /// </summary>
        public JToken Sync(string command, JToken request)
        {
            lock (state)
            {
                Scan();
                JToken result;
                switch (command)
                {
                    case "write-ops-count":
                        return state.WriteOps;
                    case "list-all":
                    case "list-all-calc-hashes":
                        result = List((string)request["cursor"], (int?)request["size"] ?? 100);
                        break;
                    case "multi-details":
                        result = new JArray(request.Where(id => state.Entries.ContainsKey(Key(id) ?? string.Empty))
                            .Select(id => Node(state.Entries[Key(id)])));
                        break;
                    case "stream-create":
                        result = CreateStream(request);
                        break;
                    case "stream-commit":
                        result = Commit(Key(request["id"]), (string)request["revision"]);
                        break;
                    case "mkdir":
                        result = MakeDirectory(Key(request["parent"]), Clean((string)request["name"]));
                        break;
                    case "delete":
                    case "delete-to-bin":
                        Delete(Find(Key(request["id"])));
                        result = true;
                        break;
                    case "rename":
                        result = Rename(Find(Key(request["id"])), Clean((string)request["newName"]));
                        break;
                    case "move-to":
                        result = Move(Find(Key(request["source"])), Key(request["destination"]));
                        break;
                    case "copy-file":
                        result = Copy(Find(Key(request["source"])), Key(request["destination"]), Clean((string)request["destinationName"]));
                        break;
                    case "url-and-revision-adv":
                        Entry entry = Find(Key(request["id"]));
                        result = new JObject { ["url"] = url + "download/" + entry.Key + "/" + entry.Head.Id, ["revision"] = entry.Head.Id };
                        break;
                    default:
                        throw new DriveException("clientError");
                }

                return new JObject { ["result"] = result, ["writeOpsCount"] = state.WriteOps };
            }
        }

        /// <summary>
        /// The push service's subscribe call, long-polled: with no count, the account's write-operation count at once;
        /// with one, the messages of the write operations after it, once there are any (the folder looked at each
        /// second), or none after 30 seconds. "t" is the count to ask after next, "m" the messages.
        /// </summary>
        public JObject Subscribe(long? after)
        {
            lock (state)
            {
                Scan();
                DateTime until = DateTime.UtcNow.AddSeconds(30);
                while (after != null && state.WriteOps <= after && DateTime.UtcNow < until)
                {
                    Monitor.Wait(state, 1000);
                    Scan();
                }

                return new JObject { ["t"] = state.WriteOps, ["m"] = new JArray(published.Where(m => m.Count > after).Select(m => m.Message)) };
            }
        }

        /// <summary>
        /// The bytes used by the account's files and its quota.
        /// </summary>
        public JObject Storage()
        {
            lock (state)
            {
                Scan();
                return new JObject { ["size"] = Used(), ["maximum"] = quota };
            }
        }

        /// <summary>
        /// A file's or folder's entry, as the listing gives it.
        /// </summary>
        public JObject Details(string key)
        {
            lock (state)
            {
                Scan();
                return Node(Find(key));
            }
        }

        /// <summary>
        /// A file's revisions that can still be read, the newest first.
        /// </summary>
        public JObject Revisions(string key)
        {
            lock (state)
            {
                Scan();
                Entry entry = Find(key);
                var items = entry.Versions.AsEnumerable().Reverse()
                    .Select(v => new JObject { ["id"] = v.Id, ["modified"] = v.Modified, ["size"] = v.Size });
                return new JObject { ["cursor"] = "stop", ["items"] = new JArray(items) };
            }
        }

        /// <summary>
        /// Makes a copy of an older revision the file's new head revision.
        /// </summary>
        public JObject Restore(string key, string revision)
        {
            lock (state)
            {
                Scan();
                Entry entry = Find(key);
                string source = VersionPath(entry.Key, revision);
                if (entry.Versions.All(v => v.Id != revision) || !File.Exists(source))
                    throw new DriveException("faeRevisionNotFound");
                string copy = Path.Combine(stateFolder, "uploads", NextId("r"));
                File.Copy(source, copy);
                Write(entry, copy, Path.GetFileName(copy), "restoreVersion");
                return Node(entry);
            }
        }

        /// <summary>
        /// Shares a file that the drive holds with the given access and answers its public link; the access "none"
        /// stops sharing it and answers no link. The file's entry keeps its share.
        /// </summary>
        public string Share(string key, string access)
        {
            lock (state)
            {
                Scan();
                Entry entry = Find(key);
                entry.Access = access == "none" ? null : access;
                Save();
                return Link(entry);
            }
        }

        /// <summary>
        /// The session tokens that the service issued and that were not signed out, kept in the state file, so that
        /// they outlive a restart.
        /// </summary>
        public void Issue(string token)
        {
            lock (state)
            {
                state.Tokens.Add(token);
                Save();
            }
        }

        public void Revoke(string token)
        {
            lock (state)
            {
                state.Tokens.Remove(token);
                Save();
            }
        }

        public bool Issued(string token)
        {
            lock (state) return token != null && state.Tokens.Contains(token);
        }

        /// <summary>
        /// A revision's bytes: the head from the folder, an older one from the state folder; null when it is gone.
        /// </summary>
        public byte[] Download(string key, string revision)
        {
            lock (state)
            {
                if (!state.Entries.TryGetValue(key, out Entry entry) || entry.Dir)
                    return null;
                string path = entry.Head.Id == revision ? FullPath(entry) : VersionPath(key, revision);
                return File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
        }

        /// <summary>
        /// An upload's bytes, kept until its stream is committed.
        /// </summary>
        public void Receive(string revision, Stream content)
        {
            lock (state)
            {
                if (!uploads.ContainsKey(revision))
                    throw new DriveException("faeEntryNotFound");
            }

            using (var file = File.Create(Path.Combine(stateFolder, "uploads", revision)))
                content.CopyTo(file);
        }

        private JObject CreateStream(JToken request)
        {
            string key = Key(request["id"]);
            string parent = Key(request["parent"]);
            string name = (string)request["name"];
            if (key != null)
            {
                Find(key);
            }
            else
            {
                FindFolder(parent);
                key = NextId("k");
            }

            string revision = NextId("r");
            uploads[revision] = (key, parent, Clean(name));
            Save();
            return new JObject
            {
                ["url"] = url + "upload/" + revision,
                ["id"] = new JObject { ["account"] = account, ["key"] = key },
                ["revisionId"] = revision,
            };
        }

        private JObject Commit(string key, string revision)
        {
            string upload = Path.Combine(stateFolder, "uploads", revision ?? string.Empty);
            if (!uploads.TryGetValue(revision ?? string.Empty, out var stream) || stream.Key != key || !File.Exists(upload))
                throw new DriveException("faeEntryNotFound");
            uploads.Remove(revision);

            if (!state.Entries.TryGetValue(key, out Entry entry))
            {
                entry = new Entry { Key = key, Parent = stream.Parent, Name = stream.Name, Created = Now() };
                if (Exists(entry.Parent, entry.Name))
                    throw new DriveException("faeEntryAlreadyExists");
                state.Entries[key] = entry;
            }

            Write(entry, upload, revision, "create");
            return Node(entry);
        }

        /// <summary>
        /// Writes the given bytes as the file's new head revision, keeping the bytes of the head it replaces.
        /// </summary>
        private void Write(Entry entry, string content, string revision, string action)
        {
            string path = FullPath(entry);
            long size = new FileInfo(content).Length;
            if (Used() - (entry.Head?.Size ?? 0) + size > quota)
            {
                File.Delete(content);
                throw new DriveException("faeOutOfStorage");
            }

            if (entry.Head != null && File.Exists(path))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(VersionPath(entry.Key, entry.Head.Id)));
                File.Copy(path, VersionPath(entry.Key, entry.Head.Id), true);
            }

            File.Copy(content, path, true);
            File.Delete(content);
            entry.Versions.Add(NewVersion(revision, path));
            entry.Stamp = File.GetLastWriteTimeUtc(path).Ticks;
            Changed(entry, action);
        }

        private JObject MakeDirectory(string parent, string name)
        {
            FindFolder(parent);
            if (Exists(parent, name))
                throw new DriveException("faeEntryAlreadyExists");
            var entry = new Entry { Key = NextId("k"), Parent = parent, Name = name, Dir = true, Created = Now() };
            state.Entries[entry.Key] = entry;
            Directory.CreateDirectory(FullPath(entry));
            Changed(entry, "create");
            return Node(entry);
        }

        /// <summary>
        /// A new file in the given folder under the given name, holding a copy of the source's head revision.
        /// </summary>
        private JObject Copy(Entry source, string parent, string name)
        {
            FindFolder(parent);
            if (Exists(parent, name))
                throw new DriveException("faeEntryAlreadyExists");
            string copy = Path.Combine(stateFolder, "uploads", NextId("r"));
            File.Copy(FullPath(source), copy);
            var entry = new Entry { Key = NextId("k"), Parent = parent, Name = name, Created = Now() };
            state.Entries[entry.Key] = entry;
            Write(entry, copy, Path.GetFileName(copy), "copy");
            return Node(entry);
        }

        private void Delete(Entry entry)
        {
            string path = FullPath(entry);
            if (entry.Dir)
                Directory.Delete(path, true);
            else
                File.Delete(path);
            JObject node = Node(entry);
            Forget(entry);
            Changed(null, "delete", node);
        }

        private JObject Rename(Entry entry, string name)
        {
            if (Exists(entry.Parent, name, entry))
                throw new DriveException("faeEntryAlreadyExists");
            string from = FullPath(entry);
            entry.Name = name;
            Relocate(from, entry, "rename", new JObject { ["metadata"] = new JObject { ["old-name"] = Path.GetFileName(from) } });
            return Node(entry);
        }

        private JObject Move(Entry entry, string parent)
        {
            FindFolder(parent);
            for (string p = parent; p != null; p = state.Entries[p].Parent)
            {
                if (p == entry.Key)
                    throw new DriveException("clientError");
            }

            if (Exists(parent, entry.Name))
                throw new DriveException("faeEntryAlreadyExists");
            string from = FullPath(entry);
            var source = Id(entry.Parent);
            entry.Parent = parent;
            Relocate(from, entry, "move", new JObject { ["srcParent"] = source, ["dstParent"] = Id(parent) });
            return Node(entry);
        }

        private void Relocate(string from, Entry entry, string action, JObject details)
        {
            if (entry.Dir)
                Directory.Move(from, FullPath(entry));
            else
                File.Move(from, FullPath(entry));
            Changed(entry, action, details: details);
        }

        /// <summary>
        /// Pages of the given size over every entry, folders before what they hold; the cursor is the next index,
        /// "stop" after the last page.
        /// </summary>
        private JObject List(string cursor, int size)
        {
            var all = state.Entries.Values.OrderBy(e => Depth(e)).ThenBy(e => e.Key, StringComparer.Ordinal).ToList();
            int start = cursor == null ? 0 : int.Parse(cursor);
            var page = all.Skip(start).Take(size).Select(Node);
            return new JObject
            {
                ["cursor"] = start + size >= all.Count ? "stop" : (start + size).ToString(),
                ["items"] = new JArray(page),
            };
        }

        /// <summary>
        /// Brings the entries in line with the folder: new files and folders get entries, changed files a new head
        /// revision (the replaced bytes are gone), missing ones leave; each change is one write operation.
        /// </summary>
        private void Scan()
        {
            var seen = new HashSet<string>();
            Scan(root, null, seen);
            foreach (Entry gone in state.Entries.Values.Where(e => !seen.Contains(e.Key)).ToList())
            {
                if (state.Entries.ContainsKey(gone.Key))
                {
                    JObject node = Node(gone);
                    Forget(gone);
                    Changed(null, "delete", node);
                }
            }
        }

        private void Scan(string folder, string parent, HashSet<string> seen)
        {
            var children = state.Entries.Values.Where(e => e.Parent == parent).ToDictionary(e => e.Name);
            foreach (string directory in Directory.GetDirectories(folder))
            {
                string name = Path.GetFileName(directory);
                if (!children.TryGetValue(name, out Entry entry) || !entry.Dir)
                {
                    entry = new Entry { Key = NextId("k"), Parent = parent, Name = name, Dir = true, Created = Now() };
                    state.Entries[entry.Key] = entry;
                    Changed(entry, "create");
                }

                seen.Add(entry.Key);
                Scan(directory, entry.Key, seen);
            }

            foreach (string file in Directory.GetFiles(folder))
            {
                string name = Path.GetFileName(file);
                long stamp = File.GetLastWriteTimeUtc(file).Ticks;
                if (!children.TryGetValue(name, out Entry entry) || entry.Dir)
                {
                    entry = new Entry { Key = NextId("k"), Parent = parent, Name = name, Created = Now() };
                    state.Entries[entry.Key] = entry;
                }
                else if (entry.Stamp == stamp && entry.Head.Size == new FileInfo(file).Length)
                {
                    seen.Add(entry.Key);
                    continue;
                }
                else
                {
                    entry.Versions.RemoveAt(entry.Versions.Count - 1);
                }

                entry.Versions.Add(NewVersion(NextId("r"), file));
                entry.Stamp = stamp;
                seen.Add(entry.Key);
                Changed(entry, "create");
            }
        }

        private void Forget(Entry entry)
        {
            foreach (Entry child in state.Entries.Values.Where(e => e.Parent == entry.Key).ToList())
                Forget(child);
            state.Entries.Remove(entry.Key);
            string versions = Path.Combine(stateFolder, "versions", entry.Key);
            if (Directory.Exists(versions))
                Directory.Delete(versions, true);
        }

        /// <summary>
        /// Counts one write operation and publishes it as the service's push message: the action on the entry (a removed
        /// one's node given), with the count after it and the action's details.
        /// </summary>
        private void Changed(Entry entry, string action, JObject node = null, JObject details = null)
        {
            state.WriteOps++;
            if (entry != null)
                entry.WriteOp = state.WriteOps;
            Save();
            node = node ?? Node(entry);
            var info = new JObject { ["action"] = action, ["entry"] = node, ["file"] = !(bool)node["dir"], ["date"] = Now(), ["metadata"] = new JObject { ["write-ops-count"] = state.WriteOps } };
            info.Merge(details);
            published.Add((state.WriteOps, new JObject { ["data"] = new JObject { ["type"] = "filesystem", ["payload"] = info.ToString(Formatting.None) } }));
            Monitor.PulseAll(state);
        }

        private void Save() => File.WriteAllText(Path.Combine(stateFolder, "index.json"), JsonConvert.SerializeObject(state));

        private JObject Node(Entry entry) => new JObject
        {
            ["account"] = account,
            ["key"] = entry.Key,
            ["name"] = entry.Dir ? entry.Name + "/" : entry.Name,
            ["parent"] = Id(entry.Parent),
            ["dir"] = entry.Dir,
            ["contentType"] = entry.Dir ? null : "application/octet-stream",
            ["created"] = entry.Created,
            ["modified"] = entry.Head?.Modified ?? entry.Created,
            ["size"] = entry.Head?.Size ?? 0,
            ["headRevision"] = entry.Head?.Id,
            ["md5"] = entry.Head?.Md5,
            ["writeOpTimestamp"] = entry.WriteOp,
            ["publiclyShared"] = entry.Access != null,
            ["publicAccess"] = entry.Access,
            ["shareInformation"] = new JObject { ["isShared"] = entry.Access != null, ["publicShareLink"] = Link(entry) },
        };

        private string Link(Entry entry) =>
            entry.Access == null ? null : url + "share/" + Uri.EscapeDataString(entry.Key) + "?access=" + Uri.EscapeDataString(entry.Access);

        /// <summary>
        /// A folder's id with its ancestors' names up to the root, which has no key or name.
        /// </summary>
        private JObject Id(string key)
        {
            if (key == null)
                return new JObject { ["account"] = account, ["key"] = null };
            Entry folder = state.Entries[key];
            return new JObject { ["account"] = account, ["key"] = key, ["name"] = folder.Name + "/", ["parent"] = Id(folder.Parent) };
        }

        private Entry Find(string key)
        {
            if (key == null || !state.Entries.TryGetValue(key, out Entry entry))
                throw new DriveException("faeEntryNotFound");
            return entry;
        }

        private void FindFolder(string key)
        {
            if (key != null && !Find(key).Dir)
                throw new DriveException("faeNotDir");
        }

        private bool Exists(string parent, string name, Entry except = null) =>
            state.Entries.Values.Any(e => e != except && e.Parent == parent && string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));

        private string FullPath(Entry entry) => Path.Combine(entry.Parent == null ? root : FullPath(state.Entries[entry.Parent]), entry.Name);

        private string VersionPath(string key, string revision) => Path.Combine(stateFolder, "versions", key, revision);

        private int Depth(Entry entry) => entry.Parent == null ? 0 : 1 + Depth(state.Entries[entry.Parent]);

        private long Used() => state.Entries.Values.Sum(e => e.Head?.Size ?? 0);

        private string NextId(string prefix) => prefix + ++state.LastId;

        private static string Clean(string name) => name?.TrimEnd('/');

        /// <summary>
        /// The key of a file id in a request; none for an absent or null id (the root, or a new file).
        /// </summary>
        private static string Key(JToken id) => id is JObject file ? (string)file["key"] : null;

        private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        private static Version NewVersion(string id, string path)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                return new Version { Id = id, Modified = Now(), Size = stream.Length, Md5 = Convert.ToBase64String(md5.ComputeHash(stream)) };
            }
        }

        private sealed class State
        {
            public long WriteOps;
            public long LastId;
            public Dictionary<string, Entry> Entries = new Dictionary<string, Entry>();
            public HashSet<string> Tokens = new HashSet<string>();
        }

        private sealed class Entry
        {
            public string Key;
            public string Parent;
            public string Name;
            public bool Dir;
            public long Created;
            public long WriteOp;
            public long Stamp;
            /// <summary>The access that the file's public link gives; none while it is not shared.</summary>
            public string Access;
            public List<Version> Versions = new List<Version>();

            [JsonIgnore]
            public Version Head => Versions.LastOrDefault();
        }

        private sealed class Version
        {
            public string Id;
            public long Modified;
            public long Size;
            public string Md5;
        }
    }
}
