/*
 * Converts mail messages both ways between a parsed MimeKit message and stored per-part header and
 * body content. CreateMessagePartMetadatas walks a message with a visitor. It then fills each
 * collected part's stored header, its optional body and its length from the content decoder.
 * BuildMimeMessage goes the other way. ArrangeIntoTree nests the stored parts by their dotted
 * numeric part names, and the root part's streams are parsed into a message. BuildRecursive then
 * loads each child's header stream and attaches it under the message body in numeric order. Stream
 * mappings are found by empty part name for the root and by part Id for every other part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using MimeKit;
using MimeKit.IO;
using MimeKit.Text;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Core.Mime
{
    public class MimeMessageUtils
    {
        /// <summary>
        /// Turns a MIME entity into separate header and body content for
        /// CreateMessagePartMetadatas.
        /// </summary>
        private readonly IMailMessageContentDecoder mailMessageContentDecoder;

        public MimeMessageUtils(IMailMessageContentDecoder mailMessageContentDecoder)
        {
            this.mailMessageContentDecoder = mailMessageContentDecoder;
        }

        public MailMessageSummary CreateMailMessageSummary(Account account, MimeMessage mimeMessage, string[][] calendarContentTypes)
        {
            // calendarContentTypes is passed through to the factory unchanged.
            return BaseEntityFactory.CreateMailMessageSummary(account, mimeMessage, calendarContentTypes);
        }

        public IEnumerable<MailMessagePartMetadata> CreateMessagePartMetadatas(MimeMessage mimeMessage)
        {
            var messagePartMimeVisitor = new MessagePartMimeVisitor();
            messagePartMimeVisitor.Visit(mimeMessage);
            var messageParts = messagePartMimeVisitor.MessageParts;

            foreach (MailMessagePartMetadata m in messageParts)
            {
                // Every collected part is encoded, even one whose body will not be kept, because
                // its header is always stored.
                var encodedMessagePartContent = mailMessageContentDecoder.Encode(m.MimeEntity);

                MailMessagePart messagePart = m.MessagePart;
                messagePart.Header = new MailMessagePartHeader { Content = encodedMessagePartContent.Header };
                // Body and ContentLength are filled only when DownloadBody is set; otherwise both
                // stay null, so a null ContentLength marks a part whose body was not stored.
                messagePart.Body = new MailMessagePartBody { Content = m.DownloadBody ? encodedMessagePartContent.Body : null };
                int? byteCount = !m.DownloadBody ? null : encodedMessagePartContent.Body.Length;
                messagePart.ContentLength = byteCount == null ? null : (long?)byteCount;
            }
            // Returns the visitor's own metadata objects, with their MessagePart entities changed
            // in place.
            return messageParts;
        }

        /// <summary>
        /// Node of the part hierarchy built by ArrangeIntoTree: PartName holds one dotted segment
        /// of a part name (for example "1" as the second level of "2.1"), and Children holds the
        /// next level down.
        /// </summary>
        private class TreeNode
        {
            public List<TreeNode> Children { get; private set; } = new List<TreeNode>();

            public TreeNode(MailMessagePart messagePart, string partName)
            {
                MessagePart = messagePart;
                PartName = partName;
            }

            public string PartName { get; private set; }

            public MailMessagePart MessagePart { get; private set; }

            /// <summary>
            /// Sort the <see cref="Children"/> in a ascending order based on the <see cref="PartName"/> property.
            /// </summary>
            private void Sort()
            {
                Children.Sort(new Comparison<TreeNode>(Compare));
            }

            /// <summary>
            /// Sorts the children of every node in nodes and, recursively, of all their
            /// descendants; the order of nodes itself is left unchanged.
            /// </summary>
            public void SortInternal(List<TreeNode> nodes)
            {
                foreach (TreeNode node in nodes)
                {
                    node.Sort();
                    SortInternal(node.Children);
                }
            }

            /// <summary>
            /// First part name = 1, second part name = 2 and so on. Then comparing is done as on integers.
            /// </summary>
            private int Compare(TreeNode node1, TreeNode node2)
            {
                int result;
                int partNumber1, partNumber2;
                // Numeric comparison puts "2" before "10", where string order would not; if either
                // name is not an integer, the pair counts as equal.
                if (Int32.TryParse(node1.PartName, out partNumber1) && Int32.TryParse(node2.PartName, out partNumber2))
                {
                    if (partNumber1 > partNumber2)
                        result = 1;
                    else if (partNumber1 < partNumber2)
                        result = -1;
                    else
                        result = 0;
                }
                else
                {
                    result = 0;
                }
                return result;
            }
        }

        public MimeMessage BuildMimeMessage(IEnumerable<MessagePartToStreamMapping> messagePartsToStreamMapping)
        {
            // The stored parts are nested by name first, so their children can be attached in
            // numeric order once the root message has been parsed.
            var tree = ArrangeIntoTree(messagePartsToStreamMapping.Select(m => m.MessagePart));
            // The root mapping is the one whose part name is exactly empty; First throws if there
            // is none.
            MessagePartToStreamMapping message = messagePartsToStreamMapping.First(m => m.MessagePart.PartName == string.Empty);

            // Create mime message.
            using (var chainedStream = new ChainedStream())
            {
                // Add the header stream ClosingContainedStream = false because we don't want to close it (part of db transaction).
                chainedStream.Add(message.HeaderStream, false);

                // Add the body stream.
                if (message.BodyStream != null)
                {
                    chainedStream.Add(message.BodyStream, false);
                }

                // A non-persistent parser copies content out of the chained stream, so the
                // returned message stays usable after the using block disposes that stream.
                var parser = new MimeParser(chainedStream, false);
                var mimeMessage = parser.ParseMessage();

                // Build mime.
                BuildRootMultipart(tree, mimeMessage.Body, messagePartsToStreamMapping);
                
                return mimeMessage;
            }
        }

        /// <summary>
        /// Attaches each top-level child of the tree to the root message's body; the root node's
        /// own streams were already parsed in BuildMimeMessage, so it is not loaded again here.
        /// </summary>
        private void BuildRootMultipart(TreeNode node, MimeEntity mimeEntity, IEnumerable<MessagePartToStreamMapping> messagePartsToStreamMapping)
        {
            foreach (var child in node.Children)
            {
                BuildRecursive(child, mimeEntity, messagePartsToStreamMapping);
            }
        }

        private void BuildRecursive(TreeNode node, MimeEntity mimeEntity, IEnumerable<MessagePartToStreamMapping> messagePartsToStreamMapping)
        {
            // Mappings are matched to tree nodes by part Id, so every node needs a mapping with
            // the same Id; First throws otherwise.
            var headerStream = messagePartsToStreamMapping.First(m => m.MessagePart.Id == node.MessagePart.Id).HeaderStream;

            // A node with children is rebuilt as a multipart from its header stream alone; its
            // content comes only from the children added recursively, in the tree's numeric order.
            if (node.Children.Count > 0)
            {
                // Build multipart.
                var multipart = MimeEntity.Load(headerStream) as Multipart;
                (mimeEntity as Multipart).Add(multipart);

                foreach (var child in node.Children)
                {
                    BuildRecursive(child, multipart, messagePartsToStreamMapping);
                }
            }
            else
            {
                // Create apropriate mime part/message part.
                MimeEntity messagePart = MimeEntity.Load(headerStream);

                // The body stream may be null, which leaves the part or embedded message without
                // content.
                var bodyStream = messagePartsToStreamMapping.First(m => m.MessagePart.Id == node.MessagePart.Id).BodyStream;

                if (messagePart is MimePart)
                {
                    var mimePart = messagePart as MimePart;

                    // Set body content.
                    if (bodyStream != null)
                    {
                        // The stream is wrapped as content already encoded with the part's
                        // Content-Transfer-Encoding, so it is not encoded again.
                        mimePart.Content = new MimeContent(bodyStream, mimePart.ContentTransferEncoding);
                    }

                    // Add it to the upper multipart.
                    (mimeEntity as Multipart).Add(mimePart);
                }
                else
                {
                    // Any leaf that is not a MimePart is handled as a MessagePart, and its body
                    // stream is parsed into an embedded message.
                    var mimeMessage = messagePart as MessagePart;

                    if (bodyStream != null)
                    {
                        mimeMessage.Message = MimeMessage.Load(bodyStream);
                    }

                    (mimeEntity as Multipart).Add(mimeMessage);
                }
            }
        }

        /// <summary>
        /// The root is the first part with a null or empty name; without one, no tree is built and
        /// null is returned. Every other name is split at dots and walked from the root: for "2.1",
        /// "2" is looked up among the root's children and "1" among that node's children.
        /// </summary>
        private TreeNode ArrangeIntoTree(IEnumerable<MailMessagePart> mailMessageParts)
        {
            var rootPart = mailMessageParts.FirstOrDefault(part => string.IsNullOrEmpty(part.PartName));
            var list = rootPart == null ? new List<TreeNode>() : new List<TreeNode>() { new TreeNode(rootPart, string.Empty) };

            if (list.Count > 0)
            {
                char splitChar = '.';
                foreach (var mailMessagePart in mailMessageParts.Except(new[] { rootPart }))
                {
                    List<TreeNode> currList = list.First().Children;

                    var namePartTokens = mailMessagePart.PartName.Split(splitChar);

                    for (int j = 0; j < namePartTokens.Length; j++)
                    {
                        var namePartToken = namePartTokens[j];

                        // The result is discarded and only the check matters: a token that is not
                        // an integer, such as an empty one from "2..1", throws FormatException and
                        // aborts the whole build.
                        Int32.Parse(namePartToken);

                        // SingleOrDefault throws if two siblings share a token; creating a node
                        // only when none matches keeps tokens unique within one level.
                        TreeNode existingNode = currList.SingleOrDefault(node => node.PartName == namePartToken);
                        if (existingNode == null)
                        {
                            // Create.
                            var currTreeNode = new TreeNode(mailMessagePart, namePartToken);
                            // A token without a node gets a new one carrying the current part, and
                            // the walk then continues into its empty children list.
                            currList.Add(currTreeNode);

                            // Sort ascending for 1,2,3, and so on, not lexicographical.
                            currList.Sort((treeNode1, treeNode2) =>
                            {
                                int partNumber1;
                                int partNumber2;
                                if (!Int32.TryParse(treeNode1.PartName, out partNumber1) || !Int32.TryParse(treeNode2.PartName, out partNumber2))
                                {
                                    return 0;
                                }

                                if (partNumber1 > partNumber2)
                                    return 1;
                                else if (partNumber1 < partNumber2)
                                    return -1;
                                else
                                    return 0;
                            });

                            currList = currTreeNode.Children;
                        }
                        else
                        {
                            // Reuse existing part tree.
                            currList = existingNode.Children;
                        }
                    }
                }
            }

            // Returns the root node, whose children hold the top-level parts.
            return list.Count <= 0 ? null : list.First();
        }
    }
}
