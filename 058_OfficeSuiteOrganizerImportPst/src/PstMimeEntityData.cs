/*
 * Converts one PST message into MIME parts, with all the work done in the constructor. Text bodies
 * go to Bodies, non-hidden attachments and embedded messages go to Attachments, and hidden file
 * attachments go to LinkedResources. Plain text is encoded with the message's internet code page
 * when it is positive, and each body is labeled with the matching charset. Every part's content
 * sits in a stream from the memory stream factory. Embedded emails are converted by the message
 * factory before being attached.
 */
using MimeKit.Utils;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Interfaces;
using OfficeSuite.Mail.Core.Mime;
using System;
using System.Collections.Generic;
using System.IO;
using XstReader;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Organizer.Import.Pst;

internal class PstMimeEntityData : IMimeEntityData
{
    private readonly ILogger logger;
    private readonly IMemoryStreamFactory memoryStreamFactory;
    private readonly IImportPstMimeMessageFactory importPstMimeMessageFactory;
    private readonly IMessageAppointmentContentReader messageAppointmentContentReader;

    /// <summary>
    /// Filled only by the constructor. Bodies are added in the order plain, HTML, calendar, and
    /// each one only when its source is present.
    /// </summary>
    private readonly List<MimeKit.TextPart> bodies = [];
    private readonly List<MimeKit.MimeEntity> attachments = [];
    private readonly List<MimeKit.MimeEntity> linkedResources = [];

    public IEnumerable<MimeKit.TextPart> Bodies => bodies;
    public IEnumerable<MimeKit.MimeEntity> Attachments => attachments;
    public IEnumerable<MimeKit.MimeEntity> LinkedResources => linkedResources;

    public PstMimeEntityData(
        ILogger logger,
        IMemoryStreamFactory memoryStreamFactory,
        IImportPstMimeMessageFactory importPstMimeMessageFactory,
        PstMessage pstMessage,
        IMessageAppointmentContentReader messageAppointmentContentReader)
    {
        this.logger = logger;
        this.memoryStreamFactory = memoryStreamFactory;
        this.importPstMimeMessageFactory = importPstMimeMessageFactory;
        this.messageAppointmentContentReader = messageAppointmentContentReader;

        // UTF-8 is the fallback when the message gives no code page (zero). For example, 1252
        // selects Windows-1252, whose WebName then becomes the charset label.
        var encoding = System.Text.Encoding.UTF8;
        if (pstMessage.InternetCodePage > 0)
        {
            encoding = System.Text.Encoding.GetEncoding((int)pstMessage.InternetCodePage);
        }

        if (pstMessage.Body != null)
        {
            var encoded = encoding.GetBytes(pstMessage.Body);
            var bodyPart = CreateBodyPart("plain", encoded, encoding);
            bodies.Add(bodyPart);
        }

        if (pstMessage.BodyHtml != null)
        {
            // BodyHtml is already bytes and is stored as is, labeled with the same charset as the
            // plain body.
            var bodyPart = CreateBodyPart("html", pstMessage.BodyHtml, encoding);
            bodies.Add(bodyPart);
        }
        else if (pstMessage.BodyRtf is { Length: > 0 })
        {
            try
            {
                var htmlString = Helper.ConvertRtfToHtml(pstMessage.BodyRtf, encoding);
                if (!string.IsNullOrEmpty(htmlString))
                {
                    var encoded = encoding.GetBytes(htmlString);
                    var bodyPart = CreateBodyPart("html", encoded, encoding);
                    bodies.Add(bodyPart);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        if (messageAppointmentContentReader.TryReadContent(pstMessage, out var ical, out var method))
        {
            try
            {
                // Calendar content is always UTF-8, whatever the message code page. The method
                // from the reader becomes the method parameter of the Content-Type.
                var encoded = System.Text.Encoding.UTF8.GetBytes(ical);
                var bodyPart = CreateBodyPart("calendar", encoded, System.Text.Encoding.UTF8);
                bodyPart.ContentType.Parameters.Add("method", method);
                bodies.Add(bodyPart);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        foreach (var attachment in pstMessage.Attachments)
        {
            // Each attachment has its own try, so one failing attachment is logged and skipped
            // while the rest are still converted.
            try
            {
                // Hidden attachments are treated as inline content and go to LinkedResources
                // instead of Attachments.
                var isInLine = attachment.Hide;
                // A missing MIME tag falls back to application/octet-stream. A tag without '/'
                // makes split[1] throw, which the catch below logs.
                var split = (attachment.MimeTag ?? "application/octet-stream").Split('/');
                if (attachment.IsFile)
                {
                    var stream = memoryStreamFactory.GetStream();
                    var wasSuccessful = attachment.TryReadAttachmentData(pstMessage, stream);
                    // If reading the data fails, the attachment is dropped without anything being
                    // logged.
                    if (wasSuccessful)
                    {
                        if (!isInLine)
                        {
                            var content = MimeEntityFactory.CreateAttachmentMimeEntity(
                                split[0],
                                split[1],
                                attachment.LongFileName ?? attachment.FileName,
                                "base64",
                                attachment.ContentId
                            );

                            // The factory may return a MimePart or a MessagePart. A MessagePart
                            // gets the stream parsed as a MIME message, and any other entity type
                            // is added without content.
                            if (content is MimeKit.MimePart mimePart)
                            {
                                mimePart.Content = new MimeKit.MimeContent(stream);
                            }
                            else if (content is MimeKit.MessagePart messagePart)
                            {
                                messagePart.Message = MimeKit.MimeMessage.Load(stream);
                            }

                            attachments.Add(content);
                        }
                        else
                        {
                            MimeKit.MimeEntity content = MimeEntityFactory.CreateInlineContentMimePart(
                                split[0],
                                split[1],
                                attachment.ContentId,
                                attachment.LongFileName ?? attachment.FileName
                            );

                            if (content is MimeKit.MimePart mimePart)
                            {
                                mimePart.Content = new MimeKit.MimeContent(stream);
                            }
                            else if (content is MimeKit.MessagePart messagePart)
                            {
                                messagePart.Message = MimeKit.MimeMessage.Load(stream);
                            }

                            linkedResources.Add(content);
                        }
                    }
                }
                else if (attachment.IsEmail && attachment.TryOpenAttachedMessage(pstMessage, out var embeddedPstMessage))
                {
                    var embeddedMimeMessage = importPstMimeMessageFactory.Create(embeddedPstMessage);

                    var embeddedContent = MimeEntityFactory.CreateAttachmentMimeEntity(
                        split[0],
                        split[1],
                        embeddedMimeMessage.Subject != null ? embeddedMimeMessage.Subject + ".eml" : null,
                        "base64",
                        attachment.ContentId
                    );

                    // A MessagePart holds the converted message object directly, while a MimePart
                    // gets it serialized into a stream.
                    if (embeddedContent is MimeKit.MessagePart messagePart)
                    {
                        messagePart.Message = embeddedMimeMessage;
                    }
                    else if (embeddedContent is MimeKit.MimePart mimePart)
                    {
                        var stream = memoryStreamFactory.GetStream();
                        embeddedMimeMessage.WriteTo(stream);
                        mimePart.Content = new MimeKit.MimeContent(stream);
                    }

                    attachments.Add(embeddedContent);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }
    }

    private MimeKit.TextPart CreateBodyPart(string contentSubType, byte[] body, System.Text.Encoding encoding)
    {
        // The charset parameter comes from encoding.WebName so that readers decode the bytes with
        // the same encoding that produced them.
        var bodyPart = new MimeKit.TextPart(contentSubType)
        {
            Content = new MimeKit.MimeContent(GetContentStream(body)),
            ContentType =
            {
                Charset = encoding.WebName,
            }
        };
        return bodyPart;
    }

    private MemoryStream GetContentStream(byte[] content)
    {
        var memoryStream = memoryStreamFactory.GetStream();
        memoryStream.Write(content, 0, content.Length);
        // Rewinding to the start lets MimeContent read the bytes just written rather than the
        // empty position after them.
        memoryStream.Position = 0;

        return memoryStream;
    }
}
