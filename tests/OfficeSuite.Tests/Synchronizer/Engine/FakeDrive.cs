using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SyncFiles;
using OfficeSuite.Tests.Helpers;

namespace OfficeSuite.Tests.Synchronizer.Engine
{
    /// <summary>
    /// The drive's sync calls over an in-memory tree (deletes, renames and moves included); file bytes go up and down through a server on
    /// 127.0.0.1 at the URLs that CreateStream and UrlAndRevisionAdvanced hand out, as the service does.
    /// </summary>
    internal sealed class FakeDrive : IFilesSync, IDisposable
    {
        private const string Account = "account";
        private readonly Dictionary<string, FileResult> nodes = new Dictionary<string, FileResult>();
        private readonly Dictionary<string, string> contents = new Dictionary<string, string>();
        private readonly Dictionary<string, string> uploads = new Dictionary<string, string>();
        private readonly Dictionary<string, StreamCreateSyncRequest> streams = new Dictionary<string, StreamCreateSyncRequest>();
        private readonly LocalHttpServer server;
        private long writeOps;
        private int lastId;

        public FakeDrive()
        {
            server = new LocalHttpServer(Respond);
        }

        public List<string> Calls { get; } = new List<string>();

        public long Count => writeOps;

        public void Dispose() => server.Dispose();

        public string AddFile(string name, string text, string parentKey = null)
        {
            string key = NextKey();
            lock (nodes)
            {
                nodes[key] = Node(key, name, parentKey, false);
                Write(key, text, "r" + key);
            }

            return key;
        }

        public void ChangeFile(string key, string text)
        {
            lock (nodes)
            {
                Write(key, text, "r" + NextKey());
            }
        }

        public string Content(string name)
        {
            lock (nodes)
            {
                FileResult node = nodes.Values.Single(x => x.Name == name);
                return contents[node.Key];
            }
        }

        public IReadOnlyList<string> Names()
        {
            lock (nodes)
            {
                return nodes.Values.Select(x => x.Name).OrderBy(x => x).ToList();
            }
        }

        public Task<FileSyncResult<Pager<FileResult>>> ListAll(string account, string token, ListOptions options, CancellationToken ct) => List(options);

        public Task<FileSyncResult<Pager<FileResult>>> ListAllCalcHashes(string account, string token, ListOptions options, CancellationToken ct) => List(options);

        public Task<FileSyncResult<FileStreamCreateResult>> CreateStream(string account, string token, StreamCreateSyncRequest request, CancellationToken ct)
        {
            lock (nodes)
            {
                Calls.Add("CreateStream " + (request.Name ?? request.Id.Key));
                string revision = "r" + NextKey();
                streams[revision] = request;
                string key = request.Id?.Key ?? NextKey();
                var created = new FileStreamCreateResult { Url = server.Url + "upload/" + revision, Id = new FileId { Account = Account, Key = key }, RevisionId = revision };
                return Result(created);
            }
        }

        public Task<FileSyncResult<FileResult>> CommitFileStream(string account, string token, StreamCommitRequest request, CancellationToken ct)
        {
            lock (nodes)
            {
                Calls.Add("CommitFileStream " + request.Id.Key);
                StreamCreateSyncRequest created = streams[request.Revision];
                if (!nodes.ContainsKey(request.Id.Key))
                {
                    nodes[request.Id.Key] = Node(request.Id.Key, created.Name, created.Parent?.Key, false);
                }

                Write(request.Id.Key, uploads[request.Revision], request.Revision);
                return Result(Copy(nodes[request.Id.Key]));
            }
        }

        public Task<FileSyncResult<FileResult>> Mkdir(string account, string token, MkDirRequest request, CancellationToken ct)
        {
            lock (nodes)
            {
                Calls.Add("Mkdir " + request.Name);
                string key = NextKey();
                nodes[key] = Node(key, request.Name, request.Parent?.Key, true);
                nodes[key].WriteOpTimestamp = ++writeOps;
                return Result(Copy(nodes[key]));
            }
        }

        public Task<FileSyncResult<UrlAndRevisionResult>> UrlAndRevisionAdvanced(string account, string token, UrlAndRevisionAdvRequest request, CancellationToken ct)
        {
            lock (nodes)
            {
                Calls.Add("UrlAndRevisionAdvanced " + request.Id.Key);
                return Result(new UrlAndRevisionResult { Url = server.Url + "download/" + request.Id.Key, Revision = nodes[request.Id.Key].HeadRevision });
            }
        }

        public Task<long> WriteOpsCount(string account, string token, CancellationToken ct) => Task.FromResult(writeOps);

        public Task<FileSyncResult<Pager<FileResult>>> ListSyncRecursive(string account, string token, FileId root, ListOptions options, CancellationToken ct) => throw new NotSupportedException();
        public Task<FileSyncResult<FileDetails[]>> MultiFileDetails(string account, string token, FileId[] ids, CancellationToken ct) => throw new NotSupportedException();
        public Task<FileSyncResult<FileResult>> Copy(string account, string token, CopyRequest request, CancellationToken ct) => throw new NotSupportedException();
        public Task<FileSyncResult<FileResult>> QuickFile(string account, string token, QuickFileRequest request, CancellationToken ct) => throw new NotSupportedException();

        public Task<FileSyncResult<FileResult>> Rename(string account, string token, FileRenameRequest request, CancellationToken ct)
        {
            lock (nodes)
            {
                Calls.Add("Rename " + request.NewName);
                return Result(Copy(RenameFile(request.Id.Key, request.NewName)));
            }
        }

        public Task<FileSyncResult<FileResult>> MoveTo(string account, string token, MoveToRequest request, CancellationToken ct)
        {
            lock (nodes)
            {
                Calls.Add("MoveTo " + request.Source.Key);
                FileResult node = nodes[request.Source.Key];
                node.Parent = new FileId { Account = Account, Key = request.Destination?.Key };
                node.WriteOpTimestamp = ++writeOps;
                return Result(Copy(node));
            }
        }

        public Task<FileSyncResult<bool>> Delete(string account, string token, FileDeleteRequest request, CancellationToken ct)
        {
            lock (nodes)
            {
                Calls.Add("Delete " + request.Id.Key);
                DeleteFile(request.Id.Key);
                return Result(true);
            }
        }

        public Task<FileSyncResult<bool>> DeleteToBin(string account, string token, FileDeleteRequest request, CancellationToken ct) => Delete(account, token, request, ct);

        public FileResult RenameFile(string key, string name)
        {
            lock (nodes)
            {
                FileResult node = nodes[key];
                node.Name = name;
                node.WriteOpTimestamp = ++writeOps;
                return node;
            }
        }

        public void DeleteFile(string key)
        {
            lock (nodes)
            {
                foreach (string child in nodes.Values.Where(x => x.Parent.Key == key).Select(x => x.Key).ToList())
                    DeleteFile(child);
                nodes.Remove(key);
                contents.Remove(key);
                writeOps++;
            }
        }

        private (int, string) Respond(string request)
        {
            string[] parts = request.Split(new[] { ' ' }, 3);
            lock (nodes)
            {
                if (parts[0] == "POST" && parts[1].StartsWith("/upload/"))
                {
                    uploads[parts[1].Substring("/upload/".Length)] = parts[2];
                    return (200, "");
                }

                if (parts[0] == "GET" && parts[1].StartsWith("/download/"))
                {
                    return (200, contents[parts[1].Substring("/download/".Length)]);
                }
            }

            return (404, "");
        }

        /// <summary>
        /// Pages of options.Size; the cursor is the next index, and "stop" after the last page.
        /// </summary>
        private Task<FileSyncResult<Pager<FileResult>>> List(ListOptions options)
        {
            lock (nodes)
            {
                Calls.Add("ListAll");
                int start = options.Cursor == null ? 0 : int.Parse(options.Cursor);
                List<FileResult> page = nodes.Values.Skip(start).Take(options.Size).Select(Copy).ToList();
                string cursor = start + options.Size >= nodes.Count ? "stop" : (start + options.Size).ToString();
                return Result(new Pager<FileResult> { Cursor = cursor, Items = page });
            }
        }

        private void Write(string key, string text, string revision)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            FileResult node = nodes[key];
            contents[key] = text;
            node.Size = bytes.Length;
            node.MD5 = Convert.ToBase64String(MD5.Create().ComputeHash(bytes));
            node.HeadRevision = revision;
            node.Modified = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            node.WriteOpTimestamp = ++writeOps;
        }

        private Task<FileSyncResult<T>> Result<T>(T result) => Task.FromResult(new FileSyncResult<T> { Result = result, WriteOpsCount = writeOps });

        private string NextKey() => "k" + Interlocked.Increment(ref lastId);

        private static FileResult Node(string key, string name, string parentKey, bool isDirectory) => new FileResult
        {
            Account = Account,
            Key = key,
            Name = name,
            Parent = new FileId { Account = Account, Key = parentKey },
            IsDirectory = isDirectory,
            ContentType = isDirectory ? null : "text/plain",
            Created = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            Modified = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
        };

        private static FileResult Copy(FileResult node) => new FileResult
        {
            Account = node.Account,
            Key = node.Key,
            Name = node.Name,
            Parent = new FileId { Account = node.Parent.Account, Key = node.Parent.Key },
            IsDirectory = node.IsDirectory,
            ContentType = node.ContentType,
            Created = node.Created,
            Modified = node.Modified,
            Size = node.Size,
            MD5 = node.MD5,
            HeadRevision = node.HeadRevision,
            WriteOpTimestamp = node.WriteOpTimestamp
        };
    }
}
