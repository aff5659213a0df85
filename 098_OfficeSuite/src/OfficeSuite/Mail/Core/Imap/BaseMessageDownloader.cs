/*
 * Wraps a message fetch in a retry loop for IMAP servers that sometimes answer FETCH with NO.
 * Subclasses share the logger passed to the constructor and call the protected helper with a
 * delegate that does the actual fetch.
 */
using System;
using OfficeSuite.Framework;
using MailKit.Net.Imap;

namespace OfficeSuite.Mail.Core.Imap;

public class BaseMessageDownloader
{
    protected readonly ILogger logger;

    public BaseMessageDownloader(ILogger logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Mitigates the intermittent IMAP FETCH NO problems by retrying the fetch.
    /// </summary>
    protected MimeKit.MimeMessage? FetchMessageRetryAction(Func<MimeKit.MimeMessage> fetchMessageAction)
    {
        // Zero-based count of failures so far, so up to six calls are made: the first try plus
        // five retries.
        var currentAttemptCount = 0;
        var maximumRetries = 5;

        while (currentAttemptCount <= maximumRetries)
        {
            try
            {
                return fetchMessageAction();
            }
            catch (ImapCommandException e)
            {
                // The sixth failure, at count 5, rethrows the original exception to the caller.
                // Exceptions other than ImapCommandException are never caught.
                if (currentAttemptCount == maximumRetries)
                {
                    throw;
                }

                ++currentAttemptCount;
                // Every IMAP command failure is retried, but only NO responses are logged.
                if  (e.Response == ImapCommandResponse.No)
                {
                    logger.LogWarn($"IMAP fetch NO response: {e.Message}.Retrying...");
                }
                continue;
            }
        }

        return null;
    }
}
