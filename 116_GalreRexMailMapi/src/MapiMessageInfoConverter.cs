/*
 * Turns either MAPI message structure into a MapiMessageInfo. The Unicode path copies strings the
 * runtime has already marshaled. The ANSI path decodes each pointer itself, choosing UTF-8 or ANSI
 * from the Reserved field. Recipient and file arrays are walked with
 * MapiMarshalingHelper.IteratePtr and materialized into lists.
 */
using System;
using System.Linq;

namespace GalreRex.Mail.Mapi
{
    public class MapiMessageInfoConverter
    {
        public static MapiMessageInfo From(MapiMessageW message)
        {
            return ParseUnicodeMessage(message);
        }

        public static MapiMessageInfo From(MapiMessage message)
        {
            return ParseNonUnicodeMessage(message);
        }

        private static MapiMessageInfo ParseUnicodeMessage(MapiMessageW unicodeMessage)
        {
            return new MapiMessageInfo
            {
                Subject = unicodeMessage.Subject,
                Note = unicodeMessage.NoteText,
                MessageType = unicodeMessage.MessageType,
                DateReceived = DateTime.TryParse(unicodeMessage.DateReceived, out var dr) ? dr : DateTime.UtcNow,
                Recipients = MapiMarshalingHelper.IteratePtr<MapiRecipDescW>(unicodeMessage.Recips, unicodeMessage.RecipCount)
                    .Select(rd => new MapiRecipientInfo { Name = rd.Name, Address = rd.Address }).ToList(),
                Files = MapiMarshalingHelper.IteratePtr<MapiFileDescW>(unicodeMessage.Files, unicodeMessage.FileCount)
                    .Select(fd => new MapiFileInfo { FilePath = fd.PathName }).ToList(),
            };
        }
        
        private static MapiMessageInfo ParseNonUnicodeMessage(MapiMessage nonUnicodeMessage)
        {
            var mapiMessageInfo = new MapiMessageInfo();

            // A Reserved value of 65001 switches every string of this message to UTF-8 decoding,
            // recipients and files included; any other value keeps ANSI.
            var isAnsi = !(nonUnicodeMessage.Reserved == 65001);

            mapiMessageInfo.Subject = SafePtrToString(nonUnicodeMessage.Subject, isAnsi);
            mapiMessageInfo.Note = SafePtrToString(nonUnicodeMessage.NoteText, isAnsi);
            mapiMessageInfo.MessageType = SafePtrToString(nonUnicodeMessage.MessageType, isAnsi);
            mapiMessageInfo.DateReceived = DateTime.TryParse(SafePtrToString(nonUnicodeMessage.DateReceived, isAnsi), out var dr) ? dr : DateTime.UtcNow;
            // ToList runs the lambdas immediately, so all native strings are read while the
            // caller's buffers are still valid.
            mapiMessageInfo.Recipients = MapiMarshalingHelper.IteratePtr<MapiRecipDesc>(nonUnicodeMessage.Recips, nonUnicodeMessage.RecipCount)
                .Select(rd => new MapiRecipientInfo
                {
                    Name = SafePtrToString(rd.Name, isAnsi),
                    Address = SafePtrToString(rd.Address, isAnsi)
                })
                .ToList();
            mapiMessageInfo.Files = MapiMarshalingHelper.IteratePtr<MapiFileDesc>(nonUnicodeMessage.Files, nonUnicodeMessage.FileCount)
                .Select(fd => new MapiFileInfo { FilePath = SafePtrToString(fd.PathName, isAnsi) })
                .ToList();
            
            return mapiMessageInfo;
        }

        /// <summary>
        /// Turns a read failure into an empty string, while a zero pointer still yields null from
        /// IntPtrToString.
        /// </summary>
        private static string SafePtrToString(IntPtr ptr, bool isAnsi)
        {
            try
            {
                return MapiMarshalingHelper.IntPtrToString(ptr, isAnsi);
            }
            catch
            {
                return String.Empty;
            }
        }
    }
}
