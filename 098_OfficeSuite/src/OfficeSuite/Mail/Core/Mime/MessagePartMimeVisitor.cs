/*
 * Walks a parsed message and records one metadata entry per MIME entity, named by its dotted
 * position. The body root gets an empty name, and the children of a multipart are numbered from 1
 * under their parent's name. A stack holds, for each open multipart, its name and its last child
 * number. Each visit increments the top counter, and VisitMultipart pushes a level before
 * descending and pops it afterwards. The first entity visited also gets the message's headers
 * placed ahead of its own.
 */
using MimeKit;
using MimeKit.Cryptography;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Mime
{
    public class MessagePartMimeVisitor : MimeVisitor
    {
        /// <summary>
        /// Example: a multipart/mixed body holding a multipart/alternative and an attachment gives
        /// "" for the root, "1" for the alternative, "1.1" and "1.2" for its children and "2" for
        /// the attachment.
        /// </summary>
        private Stack<PartNameAndLastIndex> paths = new Stack<PartNameAndLastIndex>();

        private readonly List<MailMessagePartMetadata> messageParts = new List<MailMessagePartMetadata>();
        
        public IEnumerable<MailMessagePartMetadata> MessageParts => messageParts;

        /// <summary>
        /// Never reset, so the message headers are copied only once per visitor instance.
        /// </summary>
        private bool headersAppended = false;
        private MimeMessage mimeMessage;

        public override void Visit(MimeMessage message)
        {
            this.mimeMessage = message;
            base.Visit(message);
        }

        /// <summary>
        /// The base method is not called, so an embedded message is recorded as one entry and its
        /// inner parts get none.
        /// </summary>
        protected override void VisitMessagePart(MessagePart entity)
        {
            AppendMessageHeadersToEntityIfNeeded(entity);
            if (paths.Count == 0)
            {
                messageParts.Add(new MailMessagePartMetadata(entity, string.Empty));
            }
            else
            {
                messageParts.Add(new MailMessagePartMetadata(entity, CombinePartName(paths.Peek().PartName, ++paths.Peek().LastIndex)));
            }
        }

        protected override void VisitMultipart(Multipart multipart)
        {
            AppendMessageHeadersToEntityIfNeeded(multipart);
            if (paths.Count == 0)
            {
                messageParts.Add(new MailMessagePartMetadata(multipart, string.Empty));
                paths.Push(PartNameAndLastIndex.Default);
            }
            else
            {
                messageParts.Add(new MailMessagePartMetadata(multipart, CombinePartName(paths.Peek().PartName, ++paths.Peek().LastIndex)));
                // Push's argument is built before the push, so Peek still returns the parent,
                // whose LastIndex was just incremented; the new level therefore shares the name
                // just recorded.
                paths.Push(new PartNameAndLastIndex()
                {
                    PartName = CombinePartName(paths.Peek().PartName, paths.Peek().LastIndex)
                });
            }

            base.VisitMultipart(multipart);
            paths.Pop();
        }

        protected override void VisitTextPart(TextPart entity)
        {
            AppendMessageHeadersToEntityIfNeeded(entity);
            if (paths.Count == 0)
            {
                messageParts.Add(new MailMessagePartMetadata(entity, string.Empty));
            }
            else
            {
                messageParts.Add(new MailMessagePartMetadata(entity, CombinePartName(paths.Peek().PartName, ++paths.Peek().LastIndex)));
            }
        }

        protected override void VisitMimePart(MimePart entity)
        {
            AppendMessageHeadersToEntityIfNeeded(entity);
            if (paths.Count > 0)
            {
                messageParts.Add(new MailMessagePartMetadata(entity, CombinePartName(paths.Peek().PartName, ++paths.Peek().LastIndex)));
            }
            else
            {
                messageParts.Add(new MailMessagePartMetadata(entity, string.Empty));
            }
        }

        private string CombinePartName(string path, int index)
        {
            return (path.Length > 0 ? path + "." : string.Empty) + index;
        }

        private void AppendMessageHeadersToEntityIfNeeded(MimeEntity entity)
        {
            if (!headersAppended)
            {
                // The message headers go first, then the entity's original headers. This changes
                // the entity inside the visited message and needs the message stored by Visit.
                var entityHeaders = new Header[entity.Headers.Count];
                entity.Headers.CopyTo(entityHeaders, 0);
                entity.Headers.Clear();

                foreach (var header in mimeMessage?.Headers)
                {
                    entity.Headers.Add(header);
                }

                foreach (var header in entityHeaders)
                {
                    entity.Headers.Add(header);
                }

                headersAppended = true;
            }
        }

        private class PartNameAndLastIndex
        {
            public static PartNameAndLastIndex Default { get { return new PartNameAndLastIndex { PartName = string.Empty }; } }
            public string PartName { get; set; }
            public int LastIndex { get; set; }
        }
    }
}
