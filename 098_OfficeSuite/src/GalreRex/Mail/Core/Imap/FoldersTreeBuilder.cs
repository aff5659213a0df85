/*
 * Builds an in-memory tree of mail folders from a flat list of remote folders. The root node
 * stands for the namespace folder. Each remote folder's full name is split on its own separator
 * and walked one segment at a time from the root, creating child nodes as needed. Children are
 * keyed by a single path segment, so folders that share a prefix end up under the same branch.
 */
namespace OfficeSuite.Mail.Core.Imap
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MailKit;

    internal class FoldersTreeBuilder
    {
        public FolderNode FromList(IMailFolder namespaceFolder, IEnumerable<IMailFolder> remoteFolders)
        {
            var root = new FolderNode(namespaceFolder.DirectorySeparator, namespaceFolder.FullName);

            foreach (var remote in remoteFolders)
            {
                root.Add(remote);
            }

            return root;
        }
    }

    internal class FolderNode
    {
        internal FolderNode(char imapFolderDelimiter, string fullName)
        {
            FolderFullName = fullName;
            this.imapFolderDelimiter = imapFolderDelimiter;
        }

        private readonly char imapFolderDelimiter;

        public string FolderFullName { get; }

        private readonly IDictionary<string, FolderNode> nodes = new Dictionary<string, FolderNode>();

        public IEnumerable<FolderNode> Children => nodes.Values;

        public void Add(IMailFolder folder)
        {
            var parts = folder.FullName.Split(folder.DirectorySeparator);

            var node = this;

            var pathSoFar = new List<string>();
            foreach (var part in parts)
            {
                pathSoFar.Add(part);

                // A segment that already exists, for example one created earlier as an
                // intermediate, is reused and keeps the full name it was given then.
                if (!node.nodes.TryGetValue(part, out FolderNode subnode))
                {
                    // Only the last segment gets the folder's real full name. Adding "A/B/C" to an
                    // empty root creates "A" and "A/B" as intermediate nodes, whose names are
                    // joined with the root's delimiter, and then "A/B/C".
                    if (parts.Count() == pathSoFar.Count())
                    {
                        subnode = new FolderNode(imapFolderDelimiter, folder.FullName);
                        node.nodes[part] = subnode;
                    }
                    else
                    {   // intermidiate folder is missing, this level is for eg "namespace" folder
                        subnode = new FolderNode(imapFolderDelimiter, String.Join(imapFolderDelimiter.ToString(), pathSoFar));
                        node.nodes[part] = subnode;
                    }
                }

                node = subnode;
            }
        }
    }
}
