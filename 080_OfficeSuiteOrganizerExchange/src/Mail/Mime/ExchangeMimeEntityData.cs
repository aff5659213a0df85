/*
 * Builds MimeKit parts from an Exchange EmailMessage: its two bodies become text parts, and each
 * file or item attachment becomes a MIME entity filed under Attachments or, when inline,
 * LinkedResources. For every attachment the content type is split into type and subtype and handed
 * to MimeEntityFactory, which picks the entity kind. A MimePart receives the raw bytes as its
 * content, while a MessagePart receives a MimeMessage parsed from those bytes. All content passes
 * through GetContentStream, which copies it into a stream from the injected factory. Everything is
 * filled in the constructor; the public properties only expose the lists.
 */
using MimeKit;
using OfficeSuite.Framework.Interfaces;
using OfficeSuite.Mail.Core.Mime;
using System.IO;
using Attachment = Microsoft.Exchange.WebServices.Data.Attachment;

namespace OfficeSuite.Organizer.Exchange.Mail.Mime;

internal class ExchangeMimeEntityData : IMimeEntityData
{
    public IEnumerable<TextPart> Bodies { get => this.bodies; }
    public IEnumerable<MimeEntity> Attachments { get => this.attachments; }
    public IEnumerable<MimeEntity> LinkedResources { get => this.linkedResources; }

    private readonly List<TextPart> bodies = [];
    private readonly List<MimeEntity> attachments = [];
    private readonly List<MimeEntity> linkedResources = [];
    private readonly IMemoryStreamFactory memoryStreamFactory;

    public ExchangeMimeEntityData(
        IMemoryStreamFactory memoryStreamFactory,
        Microsoft.Exchange.WebServices.Data.EmailMessage protocolEntity
    )
    {
        this.memoryStreamFactory = memoryStreamFactory;

        // Body is added before TextBody, so bodies holds two parts in that order. A body type
        // other than Text or HTML throws NotSupportedException and stops construction.
        this.bodies.Add(this.CreateBodyPart(protocolEntity.Body));
        this.bodies.Add(this.CreateBodyPart(protocolEntity.TextBody));

        foreach (Attachment attachment in protocolEntity.Attachments)
        {
            // An item attachment without a content type is treated as message/rfc822. For example,
            // "image/png" splits into ["image", "png"]; a value without a slash leaves
            // contentType[1] out of range, so construction throws.
            string[] contentType = (attachment.ContentType ?? (attachment is Microsoft.Exchange.WebServices.Data.ItemAttachment ? "message/rfc822" : null)).Split('/');

            if (attachment is Microsoft.Exchange.WebServices.Data.FileAttachment fileAttachment)
            {
                if (!attachment.IsInline)
                {
                    // The file name falls back to Name when FileName is null, and the part is
                    // declared base64 encoded.
                    MimeEntity mimeEntity = MimeEntityFactory.CreateAttachmentMimeEntity(
                        mimeType: contentType[0],
                        mimeSubType: contentType[1],
                        fileName: fileAttachment.FileName ?? fileAttachment.Name,
                        contentEncoding: "base64"
                    );

                    if (mimeEntity is MimePart mimePart)
                    {
                        // The stream becomes the part's content, so it is not disposed here.
                        mimePart.Content = new MimeContent(
                            stream: this.GetContentStream(fileAttachment.Content)
                        );
                    }
                    else if (mimeEntity is MessagePart messagePart)
                    {
                        // Here the stream is only read by MimeMessage.Load, so it can be disposed
                        // once the message is parsed.
                        using (MemoryStream contentStream = this.GetContentStream(fileAttachment.Content))
                        {
                            messagePart.Message = MimeMessage.Load(contentStream);
                        }
                    }

                    this.attachments.Add(mimeEntity);
                }
                else
                {
                    // Inline parts carry the Content-ID that a cid: reference in the HTML body
                    // uses to point at them, and they go to LinkedResources rather than
                    // Attachments.
                    MimeEntity mimeEntity = MimeEntityFactory.CreateInlineContentMimePart(
                        mimeType: contentType[0],
                        mimeSubType: contentType[1],
                        contentId: fileAttachment.ContentId,
                        fileName: fileAttachment.FileName ?? fileAttachment.Name
                    );

                    if (mimeEntity is MimePart mimePart)
                    {
                        mimePart.Content = new MimeContent(
                            stream: this.GetContentStream(fileAttachment.Content)
                        );
                    }
                    else if (mimeEntity is MessagePart messagePart)
                    {
                        using (MemoryStream contentStream = this.GetContentStream(fileAttachment.Content))
                        {
                            messagePart.Message = MimeMessage.Load(contentStream);
                        }
                    }

                    this.linkedResources.Add(mimeEntity);
                }
            }
            else if (attachment is Microsoft.Exchange.WebServices.Data.ItemAttachment itemAttachment)
            {
                if (!attachment.IsInline)
                {
                    MimeEntity mimeEntity = MimeEntityFactory.CreateAttachmentMimeEntity(
                        mimeType: contentType[0],
                        mimeSubType: contentType[1],
                        fileName: attachment.Name,
                        contentEncoding: "base64"
                    );

                    if (mimeEntity is MessagePart messagePart)
                    {
                        // For an item attachment, the bytes come from the MIME content of the
                        // embedded item and the name from the attachment itself.
                        using (MemoryStream contentStream = this.GetContentStream(itemAttachment.Item.MimeContent.Content))
                        {
                            messagePart.Message = MimeMessage.Load(contentStream);
                        }
                    }
                    else if(mimeEntity is MimePart mimePart)
                    {
                        mimePart.Content = new MimeContent(
                            stream: this.GetContentStream(itemAttachment.Item.MimeContent.Content)
                        );
                    }

                    this.attachments.Add(mimeEntity);
                }
                else
                {
                    MimeEntity mimeEntity = MimeEntityFactory.CreateInlineContentMimePart(
                        mimeType: contentType[0],
                        mimeSubType: contentType[1],
                        contentId: attachment.ContentId,
                        fileName: attachment.Name
                    );

                    if (mimeEntity is MimePart mimePart)
                    {
                        mimePart.Content = new MimeContent(
                            stream: this.GetContentStream(itemAttachment.Item.MimeContent.Content)
                        );
                    }
                    else if (mimeEntity is MessagePart messagePart)
                    {
                        using (MemoryStream contentStream = this.GetContentStream(itemAttachment.Item.MimeContent.Content))
                        {
                            messagePart.Message = MimeMessage.Load(contentStream);
                        }
                    }

                    this.linkedResources.Add(mimeEntity);
                }
            }
        }
    }

    /// <summary>
    /// Maps Text to a text/plain part and HTML to a text/html part. The text is encoded as UTF-8,
    /// and a null or empty text leaves the part without content.
    /// </summary>
    private TextPart CreateBodyPart(Microsoft.Exchange.WebServices.Data.MessageBody messageBody)
    {
        TextPart part;

        if (messageBody.BodyType == Microsoft.Exchange.WebServices.Data.BodyType.Text)
        {
            part = new("plain");
        }
        else if (messageBody.BodyType == Microsoft.Exchange.WebServices.Data.BodyType.HTML)
        {
            part = new("html");
        }
        else
        {
            throw new NotSupportedException();
        }

        if (!String.IsNullOrEmpty(messageBody.Text))
        {
            part.Content = new MimeContent(
                stream: this.GetContentStream(System.Text.Encoding.UTF8.GetBytes(messageBody.Text))
            );
        }

        return part;
    }

    /// <summary>
    /// Writes the bytes into a factory stream. leaveOpen keeps the stream usable after the writer
    /// is disposed, and Write(byte[]) stores the raw bytes with no length prefix, so the encoding
    /// argument has no effect on them.
    /// </summary>
    private MemoryStream GetContentStream(byte[] content)
    {
        MemoryStream stream = this.memoryStreamFactory.GetStream();

        using (BinaryWriter binaryWriter = new(stream, System.Text.Encoding.UTF8, true))
        {
            binaryWriter.Write(content);
        }

        // Rewinds the stream so readers start at the first byte instead of at the end of the
        // written data.
        stream.Position = 0;

        return stream;
    }
}
