/*
 * Message holding the account, token and FileId needed to share a file; all three are set only in
 * the constructor.
 */
using OfficeSuite.BrivoVia.Data;

namespace SynchronizerApp.Messages
{
    public class ShareFileRequestEvent
    {
        public ShareFileRequestEvent(string account, string token, FileId fileId)
        {
            Account = account;
            Token = token;
            FileId = fileId;
        }

        public string Account { get; }

        public string Token { get; }

        public FileId FileId { get; }
    }
}
