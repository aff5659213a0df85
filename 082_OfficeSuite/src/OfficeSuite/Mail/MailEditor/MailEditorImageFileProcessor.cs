/*
 * Reads a local image file, base64-encodes it, and adds it as an inline attachment of the
 * context's composition unless an attachment with the same CRC32C hash already exists. The result
 * is `{ cid }` with a "cid:" prefixed content id. A missing file or any logged exception leaves
 * `cid` null. Unlike the base64 payload processor, it takes no semaphore and inserts no line
 * breaks.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Common.Interfaces;
using QuareFen.Utils;
using OfficeSuite.Organizer.Win32;
using OfficeSuite.Mail.Core.MailComposition;
using OfficeSuite.Mail.Core;
using MimeKit;

namespace OfficeSuite.Mail.MailEditor;

internal class MailEditorImageFileProcessor : IImageFileProcessor
{
    private readonly MailEditorContext context;
    private readonly IDispatcher mainThreadDispatcher;
    private readonly ILogger logger;
    private readonly IMailApplication application;

    public MailEditorImageFileProcessor(MailEditorContext context, IDispatcher mainThreadDispatcher, ILogger logger, IMailApplication application)
    {
        this.context = context;
        this.mainThreadDispatcher = mainThreadDispatcher;
        this.logger = logger;
        this.application = application;
    }

    public async Task<object> ProcessAsync(string filePath)
    {
        var mailMessageComposition = this.context.MailMessageComposition;
        string? cid = null;

        try
        {
            if (File.Exists(filePath))
            {
                // The work runs through the main-thread dispatcher, and `Unwrap` awaits the inner
                // async delegate so `cid` receives its string.
                cid = await mainThreadDispatcher.InvokeAsync(async () =>
                {
                    // The MIME type comes only from the file extension, and MimeKit's
                    // `ContentType.Parse` splits it into the media type and subtype used below.
                    var mimeType = QuareFen.Utils.MediaTypeUtils.GetMimeTypeFromExtension(Path.GetExtension(filePath));

                    var contentType = ContentType.Parse(mimeType);
                    // The whole array is payload, so the offset is zero for both the hash and the
                    // attachment.
                    var offset = 0L;

                    byte[] bytes;

                    using(var reader = File.OpenRead(filePath))
                    {
                        bytes = new byte[reader.Length];

                        reader.Read(bytes, (int)offset, (int)reader.Length);
                    }

                    string base64String = Convert.ToBase64String(bytes);

                    byte[] base64Bytes = Encoding.UTF8.GetBytes(base64String);

                    // Hashing runs on the thread pool, and then the code continues with the
                    // composition lookup.
                    var inputHash = await Task.Run(() =>
                    {
                        return Crc32CAlgorithm.Compute(base64Bytes, offset);
                    });

                    // Hashing the base64 text means the same file added twice resolves to the same
                    // attachment.
                    var inlineAttachment = mailMessageComposition.FindInlineAttachment(inputHash);

                    if(inlineAttachment == null)
                    {
                        inlineAttachment = await mailMessageComposition.AddInlineAttachmentAsync(base64Bytes, offset, new MailMessagePartFormat(contentType.MediaType, contentType.MediaSubtype, ContentEncoding.Base64), inputHash);
                    }

                    // Prefixed with "cid:" so the caller can use it as an image source, whereas
                    // the base64 processor returns the bare content id.
                    return "cid:" + inlineAttachment.ContentId;
                }).Unwrap();
            }
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }

        return new { cid };
    }
}
