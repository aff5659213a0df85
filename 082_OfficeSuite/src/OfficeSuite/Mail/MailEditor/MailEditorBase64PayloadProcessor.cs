/*
 * Turns a base64 image payload posted by the editor page into an inline attachment of the editor's
 * message composition and returns an object holding its content id. A static semaphore lets only
 * one payload be processed at a time across all instances. The payload is hashed with CRC32C from
 * the offset. On the main thread line breaks are inserted, and an existing attachment with the
 * same hash is reused before a new one is added. Errors are logged and return a null cid.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Common.Interfaces;
using QuareFen.Utils;
using MimeKit;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.MailComposition;
using OfficeSuite.Organizer.Win32;

namespace OfficeSuite.Mail.MailEditor;

internal class MailEditorBase64PayloadProcessor : IBase64PayloadProcessor
{
    private readonly MailEditorContext context;
    private readonly IDispatcher mainThreadDispatcher;
    private readonly ILogger logger;
    private readonly IMailApplication application;

    public MailEditorBase64PayloadProcessor(
        MailEditorContext context, 
        IDispatcher mainThreadDispatcher, 
        ILogger logger, 
        IMailApplication application)
    {
        this.context = context;
        this.mainThreadDispatcher = mainThreadDispatcher;
        this.logger = logger;
        this.application = application;
    }

    /// <summary>
    /// Static with a count of one, so calls from every editor are handled one after another.
    /// </summary>
    private static readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

    public async Task<object> ProcessAsync(byte[] input, long offset, string mimeType, string mimeSubType, string url)
    {
        string? cid = null;

        // The composition is read before waiting on the semaphore, so the payload goes to the
        // composition current at call time.
        var mailMessageComposition = this.context.MailMessageComposition;

        await semaphore.WaitAsync();

        try
        {
            // The hash is taken before line breaks are added, so lookups compare the unbroken
            // payload.
            var inputHash = Crc32CAlgorithm.Compute(input, offset);
#pragma warning disable CS8601 // Possible null reference assignment.
            // `InvokeAsync` with an async delegate yields a nested task, and `Unwrap` awaits the
            // inner task so `cid` gets the content id itself.
            cid = await mainThreadDispatcher.InvokeAsync(async () =>
            {
                //NOTE: insert line breaks so html part can be read as plain text altenrative
                input = this.AddLineBreaksToBase64(input, offset);

                var inlineAttachment = mailMessageComposition.FindInlineAttachment(inputHash);

                if (inlineAttachment == null)
                {
                    inlineAttachment = await mailMessageComposition.AddInlineAttachmentAsync(input, offset, new MailMessagePartFormat(mimeType, mimeSubType, ContentEncoding.Base64), inputHash);
                }

                return inlineAttachment.ContentId;
            }).Unwrap();
#pragma warning restore CS8601 // Possible null reference assignment.
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }
        finally
        {
            semaphore.Release();
        }

        // The result is an anonymous object whose `cid` stays null if an exception was logged.
        return new { cid };
    }

    //NOTE: used when it is base64 encoded
    private byte[] AddLineBreaksToBase64(byte[] input, long offset)
    {
        // This is the newline byte, 0x0A.
        var lf = Encoding.UTF8.GetBytes("\n")[0];
        var maxLenghtPerLine = 72L;
        // Only the bytes after `offset` are split into lines. Example: length 160 with offset 10
        // gives 150 bytes, which is 2 full lines and 6 remaining bytes, so 3 rows and a 163-byte
        // output.
        var streamLength = input.Length - offset;

        //NOTE: calculate how many lines we have
        var rows = streamLength / maxLenghtPerLine;
        //NOTE: the remaining no of chars on last line
        var remainingChars = streamLength % maxLenghtPerLine;

        if (remainingChars != 0)
        {
            rows++;
        }

        var chunkSize = input.Length + rows;

        var chunk = new byte[chunkSize];

        //NOTE: copy the original page header without any modifications
        Array.Copy(input, 0, chunk, 0, offset);

        //NOTE: offsets in the original and the new chunk
        long readOffset = offset;
        long writeOffset = offset;

        while (writeOffset < chunkSize)
        {
            //NOTE: calculate how many chars we should write
            long nextChunkLength;
            // Tracing that example: at write offsets 10 and 83 a full 72 bytes fits, and at 156 it
            // does not, so the last 6 bytes are copied and the newline lands at 162.
            if (writeOffset + maxLenghtPerLine < chunkSize)
            {
                nextChunkLength = maxLenghtPerLine;
            }
            else
            {
                nextChunkLength = remainingChars;
            }

            Array.Copy(input, readOffset, chunk, writeOffset, nextChunkLength);

            readOffset += nextChunkLength;
            writeOffset += nextChunkLength;

            // Every line, the last one included, ends with a newline, so the output is exactly one
            // byte per row longer than the input.
            chunk[writeOffset] = lf;
            writeOffset++;
        }

        return chunk;
    }
}
